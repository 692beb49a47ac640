/*
 * Keeps a run's score in memory and the best score in PlayerPrefs under one key. Each
 * validated-landing event adds the perfect monitor's current multiplier, stores a new best when
 * the score passes the old one, and rewrites both texts.
 */
using Events;
using Gameplay.Perfect;
using UnityEngine;
using UnityEngine.UI;

namespace Gameplay.Score
{
    /// <summary>
    /// Adds the current perfect multiplier for each validated landing and keeps the best score.
    /// PerfectMonitor must listen first, so that the multiplier already counts the landing.
    /// </summary>
    public class ScoreManager : MonoBehaviour
    {
        private const string BestScoreKey = "ScoreManager.BestScore";

        [SerializeField] private PerfectMonitor _perfectMonitor;
        [SerializeField] private Text _scoreText;
        [SerializeField] private Text _bestScoreText;

        private int _score;

        private void Awake()
        {
            GameEvents.AddListener("LandingValidatedEvent", OnLandingValidated);
            UpdateTexts();
        }

        private void OnLandingValidated(Event e)
        {
            _score += _perfectMonitor.GetMultiplier();
            // The best is written only when strictly passed: with a best of 10, a score going from
            // 9 to 12 stores 12, while a tie leaves the key as it is.
            if (_score > GetBestScore())
                PlayerPrefs.SetInt(BestScoreKey, _score);
            UpdateTexts();
        }

        private void UpdateTexts()
        {
            _scoreText.text = string.Empty + _score;
            _bestScoreText.text = string.Empty + GetBestScore();
        }

        public int GetScore()
        {
            return _score;
        }

        public int GetBestScore()
        {
            return PlayerPrefs.GetInt(BestScoreKey, 0);
        }

        private void OnDestroy()
        {
            // Removing the handler stops later dispatches from reaching this manager once its
            // texts are gone.
            GameEvents.RemoveListener("LandingValidatedEvent", OnLandingValidated);
        }
    }
}
