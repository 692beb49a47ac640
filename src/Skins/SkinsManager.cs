using System.Collections.Generic;
using Skins.PlayerSkins;
using Skins.SettingSkins;
using UnityEngine;

namespace Skins
{
    /// <summary>
    /// Holds every skin, their assets and the current skin of each type, kept in PlayerPrefs.
    /// </summary>
    public class SkinsManager : MonoBehaviour
    {
        private const string CurrentSkinKey = "SkinsManager.CurrentSkin.";

        public static SkinsManager Instance;

        [SerializeField] private SkinAssets[] _playerSkinAssets;
        [SerializeField] private SkinAssets[] _groundSkinAssets;
        [SerializeField] private SkinAssets[] _settingSkinAssets;

        private List<Skin> _skins;

        public Skin CurrentPlayerSkin
        {
            get { return GetCurrentSkinForType(SkinType.Player); }
        }

        public Skin CurrentGroundSkin
        {
            get { return GetCurrentSkinForType(SkinType.Ground); }
        }

        public Skin CurrentSettingSkin
        {
            get { return GetCurrentSkinForType(SkinType.Setting); }
        }

        private void Awake()
        {
            Instance = this;
            _skins = new List<Skin>
            {
                new PlayerDefaultSkin(),
                new RewardedVideoSkin(SkinType.Player, SkinId.Red, 2),
                new RewardedVideoSkin(SkinType.Player, SkinId.Blue, 3),
                new DefaultSkin(SkinType.Ground, SkinId.Default),
                new RewardedVideoSkin(SkinType.Ground, SkinId.Gold, 2),
                new SettingDefaultSkin(),
                new RewardedVideoSkin(SkinType.Setting, SkinId.Blue, 1)
            };
        }

        public List<Skin> GetSkinsForType(SkinType type)
        {
            return _skins.FindAll(skin => skin.Type == type);
        }

        public Skin GetSkin(SkinType type, SkinId id)
        {
            return _skins.Find(skin => skin.Type == type && skin.Id == id);
        }

        public SkinAssets GetSkinAssets(SkinType type, SkinId id)
        {
            var assets = type == SkinType.Player ? _playerSkinAssets : type == SkinType.Ground ? _groundSkinAssets : _settingSkinAssets;
            return System.Array.Find(assets, asset => asset.Id == id);
        }

        public Skin GetCurrentSkinForType(SkinType type)
        {
            return GetSkin(type, (SkinId) PlayerPrefs.GetInt(CurrentSkinKey + type, (int) SkinId.Default));
        }

        public void SelectSkin(SkinType type, SkinId id)
        {
            PlayerPrefs.SetInt(CurrentSkinKey + type, (int) id);
        }
    }
}
