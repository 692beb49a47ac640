/*
 * Counts rewarded-video views for each skin in PlayerPrefs, under a key built from the skin's type
 * and id, so every skin keeps its own tally. The skin counts as unlocked once that tally reaches
 * the number needed.
 */
using UnityEngine;

namespace Skins
{
    /// <summary>
    /// A skin unlocked by watching a number of rewarded videos; the views are kept in PlayerPrefs.
    /// </summary>
    public class RewardedVideoSkin : Skin
    {
        private readonly int _videosNeeded;

        public RewardedVideoSkin(SkinType type, SkinId id, int videosNeeded) : base(type, id)
        {
            _videosNeeded = videosNeeded;
        }

        private string ViewsKey
        {
            get { return "RewardedVideoSkin.Views." + Type + "." + Id; }
        }

        private int GetViews()
        {
            return PlayerPrefs.GetInt(ViewsKey, 0);
        }

        public void AddView()
        {
            PlayerPrefs.SetInt(ViewsKey, GetViews() + 1);
        }

        public override bool IsUnlocked()
        {
            return GetViews() >= _videosNeeded;
        }

        public override string GetProgress()
        {
            // Views are not capped, so with 3 needed a fourth AddView shows 4/3.
            return GetViews() + "/" + _videosNeeded;
        }
    }
}
