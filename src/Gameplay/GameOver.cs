/*
 * Shows the game-over panel with the score and best score. When a rewarded video is ready and the
 * revive limit is not reached, it also shows a revive button that pulses once per second for a
 * countdown and then fades away. The player's test cohort decides which of two buttons is used,
 * and the second shows a shrinking slider instead of a number. Pressing it stops the countdown and
 * plays the video with Game's revive as the callback, or takes the restart path when no video is
 * ready.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Gameplay
{
    public class GameOver : MonoBehaviour
    {
        [SerializeField] private Text _scoreText;
        [SerializeField] private Text _bestScoreText;
        [SerializeField] private int _maxRevivesAllowed;

        [SerializeField] private Button _rvButton;
        [SerializeField] private Text _rvButtonCountdownText;
        [SerializeField] private int _rvAvailabilityTime;

        [Header("Second chance RV A/B Test components")]
        [SerializeField] private Button _secondChanceRVButton;
        [SerializeField] private Slider _secondChanceCountdownSlider;

        private Game _game;
        private Vector3 _rvButtonScale;

        private Button _currentRvButton;
        private bool _isSecondChanceAbTest;

        private void Awake()
        {
            _game = FindObjectOfType<Game>();

            // Captured before any countdown tween changes it, so Show can undo the pulse and fade
            // left by a previous game over.
            _rvButtonScale = _rvButton.transform.localScale;
        }

        private void Init()
        {
            // Evaluated on every Show, so the cohort is checked again at each game over.
            _isSecondChanceAbTest = VoodooSauce.GetPlayerCohort() == "Second Chance RV";
            _currentRvButton = (_isSecondChanceAbTest) ? _secondChanceRVButton : _rvButton;

            _rvButton.gameObject.SetActive(false);
            _secondChanceRVButton.gameObject.SetActive(false);
        }

        public void Show(int score, int bestScore)
        {
            Init();

            _scoreText.text = string.Empty + score;
            _bestScoreText.text = string.Empty + bestScore;

            gameObject.SetActive(true);

            if (AdManager.instance.HasRewardedVideoReady() && _game.GetRevivesCount() < _maxRevivesAllowed)
            {
                // Resets scale and alpha because an earlier countdown may have left the button
                // faded out.
                _currentRvButton.transform.localScale = _rvButtonScale;
                _currentRvButton.GetComponent<CanvasGroup>().alpha = 1f;
                _currentRvButton.gameObject.SetActive(true);
                StartCoroutine(StartRVCountdown());
            }
            else
            {
                _currentRvButton.gameObject.SetActive(false);
            }
        }

        private IEnumerator StartRVCountdown()
        {
            int currentCount = _rvAvailabilityTime;
            Vector3 buttonNormalScale = _currentRvButton.transform.localScale;
            Vector3 buttonBigScale = new Vector3(buttonNormalScale.x + 0.08f,
                buttonNormalScale.y + 0.08f, buttonNormalScale.z + 0.08f);

            // Handle second chance RV A/B Test UI
            if (_isSecondChanceAbTest)
            {
                _secondChanceCountdownSlider.value = 1f;
                // Tweens the slider from 1 to 0 over a fixed 5 seconds, independent of
                // _rvAvailabilityTime.
                DOTween.To(GetCountdownValue, SetCountdownValue,
                    endValue: 0f, duration: 5).SetEase(Ease.Linear);
            }

            // The do-while runs at least once; with a count of 3 the text shows 3, 2, 1, then 0
            // after the loop.
            do
            {
                // The countdown is not displayed when the second change A/B test is enabled.
                // The countdown is replaced by a slider.
                if (!_isSecondChanceAbTest)
                    _rvButtonCountdownText.text = currentCount + string.Empty;

                // A 0.2 s grow plus a 0.8 s shrink fills the one-second wait.
                DOTween.Sequence()
                    .Append(_currentRvButton.transform.DOScale(buttonBigScale, 0.2f).SetEase(Ease.OutQuad))
                    .Append(_currentRvButton.transform.DOScale(buttonNormalScale, 0.8f).SetEase(Ease.OutQuart));
                yield return new WaitForSeconds(1);
                currentCount--;
            } while (currentCount > 0);

            _rvButtonCountdownText.text = currentCount + string.Empty;
            DOTween.Sequence()
                .Append(_currentRvButton.GetComponent<CanvasGroup>().DOFade(0f, 0.5f))
                .AppendCallback(() =>
                {
                    _currentRvButton.gameObject.SetActive(false);
                });
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OnReviveButtonTriggered()
        {
            // Stops the countdown so it never reaches the fade-out while the video plays; tweens
            // already started keep running.
            StopAllCoroutines();

            if (!AdManager.instance.HasRewardedVideoReady())
            {
                Debug.Log("No rewarded video available!");
                _game.OnRestartButtonTriggered();
                return;
            }

            AdManager.instance.ShowRewardedVideo(_game.RevivePlayerAfterDeath);
        }

        private float GetCountdownValue()
        {
            return _secondChanceCountdownSlider.value;
        }

        private void SetCountdownValue(float value)
        {
            _secondChanceCountdownSlider.value = value;
        }
    }
}
