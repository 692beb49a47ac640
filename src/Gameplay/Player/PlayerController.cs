using System.Collections;
using Events;
using Lean.Touch;
using UnityEngine;

namespace Gameplay.Player
{
    /// <summary>
    /// The ball waits until the first touch not over UI; then each landing either kills it, when steeper
    /// than the crash angle, or is validated.
    /// </summary>
    public class PlayerController : MonoBehaviour
    {
        [SerializeField] private float _crashAngle;

        private Rigidbody2D _body;

        private void Awake()
        {
            _body = GetComponent<Rigidbody2D>();
            _body.simulated = false;
            LeanTouch.OnFingerDown += OnFingerDown;
        }

        private void OnFingerDown(LeanFinger finger)
        {
            if (finger.IsOverGui)
                return;

            LeanTouch.OnFingerDown -= OnFingerDown;
            _body.simulated = true;
            GameEvents.DispatchEvent(new Event("GameStartedEvent"));
        }

        private void OnCollisionEnter2D(Collision2D collision)
        {
            // The angle between the incoming direction and the ground surface, and the share of speed
            // that the contact took.
            float angle = Mathf.Abs(90f - Vector2.Angle(collision.relativeVelocity, collision.GetContact(0).normal));
            float speedLoss = 1f - _body.velocity.magnitude / collision.relativeVelocity.magnitude;

            if (angle > _crashAngle)
            {
                _body.velocity = Vector2.zero;
                _body.simulated = false;
                GameEvents.DispatchEvent(new Event("DeathEvent"));
            }
            else
            {
                GameEvents.DispatchEvent(new LandingValidatedEvent(new Landing(angle, speedLoss)));
            }
        }

        public void RevivePlayer(float duration)
        {
            StartCoroutine(SimulateAfter(duration));
        }

        private IEnumerator SimulateAfter(float duration)
        {
            yield return new WaitForSeconds(duration);
            _body.simulated = true;
        }

        private void OnDestroy()
        {
            LeanTouch.OnFingerDown -= OnFingerDown;
        }
    }
}
