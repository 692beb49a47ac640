/*
 * Fades the score, best score and best-score image out when the skin menu opens and back in when
 * it closes. It does this through shared game event listeners registered in Awake and removed in
 * OnDestroy.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class InGameUI : MonoBehaviour
    {
        [SerializeField] private Text _scoreText;
        [SerializeField] private Text _bestScoreText;
        [SerializeField] private Image _bestScoreImage;
        [SerializeField] private float _fadeOutDuration;
        [SerializeField] private float _fadeInDuration;

        /// <summary>
        /// Fading in returns to these stored values rather than to full opacity, so alpha set in
        /// the scene survives the round trip.
        /// </summary>
        private float _scoreTextAlpha;
        private float _bestScoreTextAlpha;
        private float _bestScoreImageAlpha;

        private void Awake()
        {
            // Save default settings alpha values
            _scoreTextAlpha = _scoreText.color.a;
            _bestScoreTextAlpha = _bestScoreText.color.a;
            _bestScoreImageAlpha = _bestScoreImage.color.a;

            // Add listener to skin menu opening / closing events
            Events.GameEvents.AddListener("SkinMenuEvent.Open", OnSkinMenuOpened);
            Events.GameEvents.AddListener("SkinMenuEvent.Close", OnSkinMenuClosed);
        }

        /// <summary>
        /// Only alpha changes; text and colour channels stay as they are.
        /// </summary>
        private void OnSkinMenuOpened(Events.Event obj)
        {
            // Make settings invisible (fade out)
            _scoreText.DOFade(0, _fadeOutDuration);
            _bestScoreText.DOFade(0, _fadeOutDuration);
            _bestScoreImage.DOFade(0, _fadeOutDuration);
        }

        private void OnSkinMenuClosed(Events.Event obj)
        {
            // Make settings visible again (fade in)
            _scoreText.DOFade(_scoreTextAlpha, _fadeInDuration);
            _bestScoreText.DOFade(_bestScoreTextAlpha, _fadeInDuration);
            _bestScoreImage.DOFade(_bestScoreImageAlpha, _fadeInDuration);
        }

        private void OnDestroy()
        {
            // Remove the listeners
            Events.GameEvents.RemoveListener("SkinMenuEvent.Open", OnSkinMenuOpened);
            Events.GameEvents.RemoveListener("SkinMenuEvent.Close", OnSkinMenuClosed);
        }
    }
}
