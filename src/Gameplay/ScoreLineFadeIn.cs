/*
 * Hides the sprite at startup, then fades it back to its original alpha over 0.6 seconds on the
 * first touch that is not over the UI. It then unsubscribes, so the fade happens only once.
 */
using UnityEngine;
using Lean.Touch;
using DG.Tweening;

namespace Gameplay
{
	public class ScoreLineFadeIn : MonoBehaviour
	{
		private SpriteRenderer _sprite;
		private float _spriteDefaultAlpha;

		private void Awake()
		{
			_sprite = GetComponent<SpriteRenderer>();
			_spriteDefaultAlpha = _sprite.color.a;
			_sprite.DOFade(0.0f, 0.0f);
			LeanTouch.OnFingerDown += FadeIn;
		}

		private void FadeIn(LeanFinger finger)
		{
			if (finger.IsOverGui)
				return;
			
			_sprite.DOFade(_spriteDefaultAlpha, 0.6f);
			LeanTouch.OnFingerDown -= FadeIn;
		}

		private void OnDestroy()
		{
			LeanTouch.OnFingerDown -= FadeIn;
		}
	}
}
