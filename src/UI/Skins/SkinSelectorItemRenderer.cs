using Skins;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Skins
{
    /// <summary>
    /// One skin in the selector: shows its selector sprite, and a tap scrolls the selector to it.
    /// </summary>
    public class SkinSelectorItemRenderer : MonoBehaviour
    {
        private SkinSelector _skinSelector;

        public SkinType SkinType { get; private set; }
        public SkinId SkinId { get; private set; }

        public void Init(SkinType skinType, SkinId skinId, SkinSelector skinSelector)
        {
            SkinType = skinType;
            SkinId = skinId;
            _skinSelector = skinSelector;
            GetComponent<Image>().sprite = SkinsManager.Instance.GetSkinAssets(skinType, skinId).SkinSelectorSprite;
        }

        public void OnButtonTriggered()
        {
            _skinSelector.SelectAndScrollToItem(this);
        }
    }
}
