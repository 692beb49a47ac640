/*
 * Default setting skin, which passes the Setting type and Default id to its base.
 */
namespace Skins.SettingSkins {
    public class SettingDefaultSkin : DefaultSkin {

        public SettingDefaultSkin() : base(SkinType.Setting, SkinId.Default) {}
    }
}
