/*
 * Builds a skin's unlocking message by looking up a Lean Localization phrase, falling back to the
 * phrase name, then filling in an optional parameter.
 */
using System;

using UnityEngine;

using Lean.Localization;

namespace Skins {
    /// <summary>
    /// Contains references to skin assets, such as the selector sprite and the unlocking text.
    /// </summary>
    [Serializable]
    public class SkinAssets {
        //Skin values
        public SkinId Id;
        public Sprite SkinSelectorSprite;
        
        [LeanPhraseName, SerializeField]
        private string _localizedUnlockingPhrase;
        [SerializeField]
        private string _localizedUnlockingParameterValue;

        public string GetUnlockingText () {
            var unlockedMessage = LeanLocalization.GetTranslationText (_localizedUnlockingPhrase);
            // A missing or empty translation shows the raw phrase name instead.
            if (string.IsNullOrEmpty(unlockedMessage))
                unlockedMessage = _localizedUnlockingPhrase;

            // The message is used as a format string only when a parameter is set, e.g. "Reach
            // {0}" with "5" gives "Reach 5".
            return string.IsNullOrEmpty (_localizedUnlockingParameterValue) ? 
                unlockedMessage :
                string.Format (unlockedMessage, _localizedUnlockingParameterValue);
        }
    }
}
