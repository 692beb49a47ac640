/*
 * Moves the attached camera to track a target on the selected axes at a fixed offset, and widens
 * its orthographic view as the target climbs above a height. The offset is measured once in Awake
 * after a screen-width correction, and LateUpdate applies it each frame. Pause disables the
 * component, and Resume tweens back to the tracked spot before re-enabling it. Skin menu open and
 * close events trigger both.
 */
using DG.Tweening;
using UnityEngine;

namespace Gameplay
{
    public class Follow : MonoBehaviour
    {
        [SerializeField] private Transform _target;

        [SerializeField] private bool _followX;
        [SerializeField] private bool _followY;

        [SerializeField] private float _minYForDezoom;
        [SerializeField] private float _dezoomFactor;
        [SerializeField] private float _dezoomPositionCompensationFactor;

        private float _offsetX;
        private float _offsetY;

        /// <summary>
        /// Holds the position without the dezoom shift, so the shift added to the transform each
        /// frame does not accumulate.
        /// </summary>
        private Vector3 _position;

        private Camera _camera;
        private float _defaultSize;

        private bool _enabled;

        private void Awake()
        {
            _camera = GetComponent<Camera>();
            _defaultSize = _camera.orthographicSize;

            // Shifts left by size*16/9 minus size*width/height; for example, size 5 at 1920x1080
            // gives 0, and at 1080x2340 about 6.58.
            transform.position = new Vector3(
                transform.position.x - (_defaultSize / 9 * 16 - ((_defaultSize / Screen.height) * Screen.width)),
                transform.position.y, transform.position.z);

            _offsetX = transform.position.x - _target.position.x;
            _offsetY = transform.position.y - _target.position.y;
            _position = transform.position;

            // Add listener to skin menu opening / closing events
            Events.GameEvents.AddListener("SkinMenuEvent.Open", OnSkinMenuOpened);
            Events.GameEvents.AddListener("SkinMenuEvent.Close", OnSkinMenuClosed);
        }

        /// <summary>
        /// LateUpdate runs after the target has moved for this frame, so the camera uses its final
        /// position.
        /// </summary>
        private void LateUpdate()
        {
            if (!enabled)
                return;

            if (_followX)
            {
                _position.x = _target.position.x + _offsetX;
            }

            if (_followY)
            {
                _position.y = _target.position.y + _offsetY;
            }

            transform.position = _position;

            if (_target.position.y > _minYForDezoom)
            {
                // Example: threshold 3, factor 0.5, target y 7 gives dezoom 2, so the size grows
                // by 2 and the camera moves 2 right and 2 times the compensation factor up.
                float dezoom = _dezoomFactor * (_target.position.y - _minYForDezoom);
                _camera.orthographicSize = _defaultSize + dezoom;
                transform.position += new Vector3(dezoom, dezoom * _dezoomPositionCompensationFactor);
            }
            else
            {
                _camera.orthographicSize = _defaultSize;
            }
        }

        public void Pause()
        {
            enabled = false;
        }

        public void Resume(float resumeTime)
        {
            Vector3 destination = new Vector3(
                _followX ? _target.position.x + _offsetX : transform.position.x,
                _followY ? _target.position.y + _offsetY : transform.position.y,
                transform.position.z);

            // Tracking stays off until the tween ends, so LateUpdate does not snap the camera
            // mid-move.
            transform.DOMove(destination, resumeTime)
                .OnComplete(() => { enabled = true; });
        }

        private void OnSkinMenuOpened(Events.Event obj)
        {
            Pause();
        }

        private void OnSkinMenuClosed(Events.Event obj)
        {
            Resume(0);
        }

        private void OnDestroy()
        {
            // Remove the listeners
            Events.GameEvents.RemoveListener("SkinMenuEvent.Open", OnSkinMenuOpened);
            Events.GameEvents.RemoveListener("SkinMenuEvent.Close", OnSkinMenuClosed);
        }
    }
}
