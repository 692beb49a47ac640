/*
 * Moves the main camera between its starting height and this menu's height, and announces opening
 * and closing through game events. Awake records the camera's starting y and subscribes to the
 * game-start event, which destroys the menu; OnDestroy removes that listener. The open event goes
 * out as the camera starts moving, while the close event is dispatched only after the camera has
 * tweened back.
 */
using DG.Tweening;
using Events;
using UnityEngine;

namespace UI.Skins
{
    public class SkinsMenu : MonoBehaviour
    {
        [SerializeField]
        private float _transitionDuration;

        private float _cameraStartY;

        private void Awake()
        {
            _cameraStartY = Camera.main.transform.position.y;

           GameEvents.AddListener("GameStartedEvent", OnGameStarted);

        }

        public void Show()
        {
            GameEvents.DispatchEvent(new SkinMenuEvent("SkinMenuEvent.Open"));

            Camera.main.transform.DOMoveY(transform.position.y, _transitionDuration).SetEase(Ease.OutCubic);
        }
        
        public void Hide()
        {
            DG.Tweening.DOTween.Sequence()
                .Append(Camera.main.transform.DOMoveY(_cameraStartY, _transitionDuration).SetEase(Ease.OutCubic)).AppendCallback(() =>
                {
                    GameEvents.DispatchEvent(new SkinMenuEvent("SkinMenuEvent.Close"));
                });
        }

        private void OnGameStarted(Events.Event obj)
        {
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            GameEvents.RemoveListener("GameStartedEvent", OnGameStarted);
        }
    }
}
