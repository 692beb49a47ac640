/*
 * Runs one play session: it calls the session start hooks and ad prefetch, fires a one-off event
 * if no finger touches the screen during the first 60 seconds, and reacts to the player's death.
 * On death it pauses the camera, hides the in-game canvas, shakes the camera and then shows the
 * game-over panel. It also reports the score and current skins. RevivePlayerAfterDeath undoes that
 * state and counts the revive, which GameOver reads to limit revive offers.
 */
using System;
using DG.Tweening;
using Gameplay.Player;
using Gameplay.Score;
using Misc;
using Skins;
using Stats;
using UnityEngine;
using UnityEngine.UI;

namespace Gameplay
{
    public class Game : MonoBehaviour
    {
        [SerializeField] private PlayerController _playerController;
        [SerializeField] private ScoreManager _scoreManager;
        [SerializeField] private Canvas _inGameCanvas;
        [SerializeField] private GameOver _gameOver;
        [SerializeField] private GameObject _scoreLine;

        private int _revivesCount;
        /// <summary>
        /// Time at which the staying-still event fires; any value at or below zero means the event
        /// was already sent or cancelled.
        /// </summary>
        private float _dispatchStayingStillAt;

        private void Awake()
        {
            _inGameCanvas.gameObject.SetActive(true);
            _gameOver.Hide();

            _revivesCount = 0;

            Events.GameEvents.AddListener("DeathEvent", OnPlayerDeath);
        }

        private void Start()
        {
            VoodooSauce.OnGameStarted();
            AdManager.instance.FetchAds(false, true);

            AppRater.Instance.TryToShow();

            _dispatchStayingStillAt = Time.time + 60;
        }

        private void Update()
        {
            // It means the event has already been dispatched
            if (_dispatchStayingStillAt <= 0)
                return;

            if (Lean.Touch.LeanTouch.Fingers.Count > 0)
            {
                // A touch cancels the event for the rest of the session instead of postponing it.
                _dispatchStayingStillAt = -1;
                return;
            }

            if (Time.time >= _dispatchStayingStillAt)
            {
                Events.GameEvents.DispatchEvent(
                    new Events.SpecialEvent("SpecialEvent.StayingStill"));
                _dispatchStayingStillAt = -1;
            }
        }

        private void OnPlayerDeath(Events.Event e)
        {
            Camera.main.GetComponent<Follow>().Pause();

            _inGameCanvas.gameObject.SetActive(false);

            // A 1 s shake followed by a 1 s pause, so the panel appears about 2 s after death.
            DOTween.Sequence()
                .Append(Camera.main.DOShakePosition(1f, 1f, 10, 90, true))
                .AppendInterval(1f)
                .AppendCallback(() =>
                {
                    _gameOver.Show(_scoreManager.GetScore(), _scoreManager.GetBestScore());
                    _scoreLine.SetActive(false);
                });

            Events.GameEvents.DispatchEvent(new Events.GameOverEvent(_scoreManager.GetScore()));

            var voodooStats = StatsManager.Instance.GetStats();
            // Stores skin ids by enum name, so the reported values are readable names rather than
            // numbers.
            voodooStats["Player Skin"] = Enum.GetName(typeof(SkinId), SkinsManager.Instance.CurrentPlayerSkin.Id);
            voodooStats["Ground Skin"] = Enum.GetName(typeof(SkinId), SkinsManager.Instance.CurrentGroundSkin.Id);
            voodooStats["Setting Skin"] = Enum.GetName(typeof(SkinId), SkinsManager.Instance.CurrentSettingSkin.Id);

            VoodooSauce.OnGameFinished(true, _scoreManager.GetScore(), voodooStats);
        }

        public void RevivePlayerAfterDeath()
        {
            Events.GameEvents.DispatchEvent(new Events.ReviveEvent());

            Debug.Log("Reviving player!");
            // Both use 0.5 s, so the camera settles as the player returns.
            Camera.main.GetComponent<Follow>().Resume(0.5f);
            _playerController.RevivePlayer(0.5f);

            _inGameCanvas.gameObject.SetActive(true);
            _scoreLine.SetActive(true);
            _gameOver.Hide();
            // Set to zero only in Awake, so the revive limit applies across the whole session.
            _revivesCount++;
            VoodooSauce.OnGameStarted();
            AdManager.instance.FetchAds(false, false);
        }

        public int GetRevivesCount()
        {
            return _revivesCount;
        }

        public void OnRestartButtonTriggered()
        {
            AdManager.instance.ShowInterstitialAfterGameOver();
        }

        public void OnDestroy()
        {
            Events.GameEvents.RemoveListener("DeathEvent", OnPlayerDeath);
        }
    }
}
