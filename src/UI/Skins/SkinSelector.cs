/*
 * Shows the skins of one type as a horizontal, paged carousel. DisplaySkins replaces the item
 * renderers, then jumps straight to the skin currently in use. Dragging clears the selection.
 * After release, a coroutine waits for the scroll speed to fall, snaps the content to the nearest
 * page and selects the item there. Selecting an item fades in the use and unlock buttons and a
 * footer with unlock text and progress, according to the skin's state. All fades and snaps share
 * one tween id, so a new display or drag kills them, along with running coroutines, before
 * starting over.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DG.Tweening.Core;
using Events;
using Skins;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.Skins
{
    public class SkinSelector : MonoBehaviour, IBeginDragHandler, IEndDragHandler
    {
        /// <summary>
        /// Every tween started here carries this id, so DOTween.Kill(TweensId) stops pending snaps
        /// and fades in one call.
        /// </summary>
        private const string TweensId = "SkinSelector.TweensId";

        #region Inspector variables 

        [SerializeField]
        private SkinSelectorItemRenderer _itemRendererPrefab;

        [SerializeField]
        private RectTransform _container;

        [SerializeField]
        private Button _useButton;

        [SerializeField]
        private CanvasGroup _useButtonCanvasGroup;

        [SerializeField]
        private Button _unlockButton;

        [SerializeField]
        private CanvasGroup _unlockButtonCanvasGroup;

        [SerializeField]
        private CanvasGroup _footer;
        
        [SerializeField]
        private Text _unlockInstructionsText;
        
        [SerializeField]
        private Text _unlockProgressText; 

        /// <summary>
        /// Snapping waits until the absolute horizontal scroll velocity is at or below this value.
        /// </summary>
        [SerializeField]
        private float _maxVelocityForSnapping;

        [SerializeField] 
        private float _snapDuration;

        [SerializeField]
        private float _detailsFadeDuration;
        
        #endregion

        #region private member variables 

        private ScrollRect _scrollRect;

        private float _itemWidth;
        private float _itemSpacing;
        private int _contentPadding;

        private List<SkinSelectorItemRenderer> _itemRenderers;

        /// <summary>
        /// Distance between neighbouring item centres: item width plus layout spacing, so one page
        /// per item.
        /// </summary>
        private float _pageWidth;

        /// <summary>
        /// Item whose details are shown; null while dragging or before the first selection.
        /// </summary>
        private SkinSelectorItemRenderer _selectedItem;

        #endregion 
      
        private void Awake()
        {
            _scrollRect = GetComponent<ScrollRect>();
            
            var horizontalLayoutGroup = _container.gameObject.GetComponent<HorizontalLayoutGroup>();

            var canvas = GetComponentInParent<Canvas>().GetComponent<RectTransform>();

            _itemSpacing = horizontalLayoutGroup.spacing;
            _itemWidth   = _itemRendererPrefab.gameObject.GetComponent<RectTransform>().sizeDelta.x;

            // Padding both sides with half the leftover canvas width lets the first and last items
            // reach the canvas centre. For example, canvas 1080 and item 400 give (1080 - 400) / 2
            // = 340.
            _contentPadding = (int) ((canvas.sizeDelta.x - _itemWidth) / 2);

            horizontalLayoutGroup.padding.left = horizontalLayoutGroup.padding.right = _contentPadding;

            _pageWidth = _itemWidth + _itemSpacing;

            _itemRenderers = new List<SkinSelectorItemRenderer>();
        }

        public void DisplaySkins(SkinType skinType)
        {
            // Stops a snap or fade from the previous list so it cannot act on renderers that are
            // about to be destroyed.
            DOTween.Kill(TweensId);
            StopAllCoroutines(); 
             
            RemoveRenderers();
            DisplayRenderers(skinType);
            SelectRendererOfSelectedSkin(skinType);
        }
        
        private void DisplayRenderers(SkinType skinType)
        {
            var skins = SkinsManager.Instance.GetSkinsForType(skinType);

            foreach (var skin in skins)
            {
                // One renderer per skin, in the order GetSkinsForType returns them; that order is
                // the page order used by the index math below.
                var renderer = Instantiate(_itemRendererPrefab, _container);
                renderer.Init(skinType, skin.Id, this);

                _itemRenderers.Add(renderer);
            }
        }
        private void RemoveRenderers()
        {
            foreach (SkinSelectorItemRenderer itemRenderer in _itemRenderers)
            {
                Destroy(itemRenderer.gameObject);
            }

            // Clearing keeps the count used for page math in step with the new list.
            _itemRenderers.Clear();
        }
       
        public void OnBeginDrag(PointerEventData data)
        {
            DOTween.Kill(TweensId);
            StopAllCoroutines();

            // Clearing the selection fades the details out while the user scrolls.
            SelectItem(null);

        }
        
        public void OnEndDrag(PointerEventData data)
        {
            StartCoroutine(SnapToClosestPageWhenVelocityIsLowEnough());
        }

        private IEnumerator SnapToClosestPageWhenVelocityIsLowEnough()
        {
            // Checks once per frame, so ScrollRect inertia can slow the content down before the
            // snap takes over.
            while (Mathf.Abs(_scrollRect.velocity.x) > _maxVelocityForSnapping)
            {
                yield return null;
            }

            var pageX = GetClosestPageX(_scrollRect.content.localPosition.x);

            // select page and display details
            SelectPageAt(pageX);

            // Zeroing the velocity keeps ScrollRect inertia from pulling against the snap tween.
            _scrollRect.velocity = Vector2.zero;
            _scrollRect.content.DOLocalMoveX(pageX, _snapDuration).SetId(TweensId);

        }

        /// <summary>
        /// Page positions are symmetric around content x 0: whole multiples of the page width for
        /// an odd item count, half-page offsets for an even one, clamped to the outermost item.
        /// With five items and page width 500, x 620 gives round(1.24) = 1, so 500. With four items
        /// it gives floor(1.24) + 0.5 = 1.5, so 750, and x -620 gives ceil(-1.24) - 0.5 = -1.5, so
        /// -750.
        /// </summary>
        private float GetClosestPageX(float contentX)
        {
            if (_itemRenderers.Count % 2 == 1)
            {
                return _pageWidth * Mathf.Clamp(Mathf.RoundToInt(contentX / _pageWidth), -(_itemRenderers.Count - 1) / 2,
                           (_itemRenderers.Count - 1) / 2);
            }

            if (contentX < 0)
            {
                return _pageWidth * Mathf.Clamp(Mathf.CeilToInt(contentX / _pageWidth) - 0.5f,
                           -(_itemRenderers.Count - 1) / 2f, (_itemRenderers.Count - 1) / 2f);
            }

            return _pageWidth * Mathf.Clamp(Mathf.FloorToInt(contentX / _pageWidth) + 0.5f,
                       -(_itemRenderers.Count - 1) / 2f, (_itemRenderers.Count - 1) / 2f);
        }

        private void ScrollToItem(SkinSelectorItemRenderer itemRenderer, float duration)
        {
            // Item i of n sits at -(i - n/2) pages; with five items of width 500, item 0 is at
            // 1000 and item 4 at -1000. Even counts shift by half a page, so item 0 of four lands
            // at 750, matching GetClosestPageX.
            var pageX = -(_itemRenderers.IndexOf(itemRenderer) - (int) (_itemRenderers.Count / 2f)) * _pageWidth;
            
            if (_itemRenderers.Count % 2 == 0)
            {
                pageX -= _pageWidth / 2;
            }

            // Lays out freshly instantiated renderers now, rather than at the end of the frame,
            // before the content is moved.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_scrollRect.content);
            
            _scrollRect.velocity = Vector2.zero;
            _scrollRect.content.DOLocalMoveX(pageX, duration).SetId(TweensId);

            SelectItem(itemRenderer);
        }

        public void SelectAndScrollToItem(SkinSelectorItemRenderer item)
        {
            ScrollToItem(item, _snapDuration);
        }

        private void SelectPageAt(float pageX)
        {
            int itemIndex;

            if (_itemRenderers.Count % 2 == 1)
            {
                // Inverse of ScrollToItem: with five items, pageX 500 gives 2 - 1 = item 1.
                itemIndex = _itemRenderers.Count / 2 - Mathf.RoundToInt(pageX / _pageWidth);
            }
            else
            {
                // Undoes the half-page shift first: with four items, pageX 750 gives 2 -
                // round(1000 / 500) = item 0, and -750 gives item 3.
                itemIndex = _itemRenderers.Count / 2 - Mathf.RoundToInt((pageX + _pageWidth/2) / _pageWidth);
            }

            SelectItem(_itemRenderers[itemIndex]);
        }
        
        private void SelectItem(SkinSelectorItemRenderer item)
        {
            // Reselecting the same item, or passing null twice, starts no new fades.
            if (item == _selectedItem)
            {
                return;
            }

            if (item == null)
            {
                HideDetails();
            }
            else
            {
                ShowDetails(item);
            }

            _selectedItem = item;
        }

        private void ShowDetails(SkinSelectorItemRenderer item)
        {
            var skin = SkinsManager.Instance.GetSkin(item.SkinType, item.SkinId);

            // Use button
            if (skin.IsUnlocked() && !skin.IsSelected() || Debug.isDebugBuild)
            {
                // Shown for an unlocked skin that is not already in use, and in any debug build
                // whatever the skin's state.
                ShowUseButton(_detailsFadeDuration);
            }
            else
            {
                HideUseButton(_detailsFadeDuration);
            }

            // Unlock button
            if (skin is RewardedVideoSkin && !skin.IsUnlocked())
            {
                // Only rewarded-video skins that are still locked offer unlocking.
                ShowUnlockButton(_detailsFadeDuration);
            }
            else
            {
                HideUnlockButton(_detailsFadeDuration);
            }

            // Default skins show only the buttons; the instructions, progress and footer are
            // hidden.
            if (skin is DefaultSkin)
            {
                _footer.DOFade(0, _detailsFadeDuration).SetId(TweensId);
                return;
            }

            var assets = SkinsManager.Instance.GetSkinAssets(item.SkinType, item.SkinId);

            // Unlocking instructions
            _unlockInstructionsText.text = assets.GetUnlockingText();
            

            // Player progress
            var playerProgress = skin.GetProgress();

            // A null progress string disables the text instead of showing it empty.
            _unlockProgressText.enabled = (playerProgress != null); 
            _unlockProgressText.text = playerProgress;


            if (_unlockProgressText.enabled)
            {
                // Fades the progress text in only when it has something to show.
                _unlockProgressText.DOFade(1, _detailsFadeDuration).SetId(TweensId);
            }

            _footer.DOFade(1, _detailsFadeDuration).SetId(TweensId);
        }

        private void ShowUseButton(float duration)
        {
            // The button becomes clickable when the fade starts, not when it ends.
            _useButtonCanvasGroup.DOFade(1, duration).SetId(TweensId).OnStart(() =>
            {
                _useButton.interactable = true;
            });
        }

        private void ShowUnlockButton(float duration)
        {
            _unlockButtonCanvasGroup.DOFade(1, duration).SetId(TweensId).OnStart(() =>
            {
                _unlockButton.interactable = true;
            });
        }

        private void HideUseButton(float duration)
        {
            // The button stops taking clicks as soon as its fade-out begins.
            _useButtonCanvasGroup.DOFade(0, duration).SetId(TweensId).OnStart(() =>
            {
                _useButton.interactable = false;
            });
        }

        private void HideUnlockButton(float duration)
        {
            _unlockButtonCanvasGroup.DOFade(0, duration).SetId(TweensId).OnStart(() =>
            {
                _unlockButton.interactable = false;
            });
        }

        private void HideDetails()
        {
            _footer.DOFade(0, _detailsFadeDuration).SetId(TweensId);

            HideUseButton(_detailsFadeDuration);
            HideUnlockButton(_detailsFadeDuration);
        }
        

        private void SelectRendererOfSelectedSkin(SkinType skinType)
        {
            // Hide use button, unlock button and footer
            _footer.alpha = 0;
            // Duration 0 hides the buttons at once, before the first selection fades them back in.
            HideUseButton(0);
            HideUnlockButton(0);

            // The renderer matching the skin in use is scrolled to with duration 0 and selected,
            // which fades the details in. If no renderer matches, nothing is selected and the
            // details stay hidden.
            var skin = SkinsManager.Instance.GetCurrentSkinForType(skinType);

            // Scroll to selected skin renderer
            for (var i = 0; i < _itemRenderers.Count; i++)
            {
                if (_itemRenderers[i].SkinId == skin.Id)
                {
                    ScrollToItem(_itemRenderers[i], 0);
                    break;
                }
            }
        }

        public void OnUseButtonTriggered()
        {
            // Applies the skin of the current selection; HideDetails makes the use button
            // non-interactable while nothing is selected.
            SkinsManager.Instance.SelectSkin(_selectedItem.SkinType, _selectedItem.SkinId);
        }

        public void OnUnlockButtonTriggered()
        {
            // The reward counts one view for the skin that was selected when the video started.
            var item = _selectedItem;

            // Callback passed to the ad manager. It counts a view, hides the unlock button once
            // the skin is unlocked, and redraws the details so the progress text updates. The cast
            // relies on the unlock button being shown only for locked RewardedVideoSkin entries.
            AdManager.instance.ShowRewardedVideo(() =>
            {
                var skin = (RewardedVideoSkin) SkinsManager.Instance.GetSkin(item.SkinType, item.SkinId);
                skin.AddView();

                if (skin.IsUnlocked())
                {
                    HideUnlockButton(_detailsFadeDuration);
                }

                ShowDetails(item);
            });
        }


    }
}
