/*
 * Default player skin, which passes the Player type and Default id to its base.
 */
namespace Skins.PlayerSkins {
    public class PlayerDefaultSkin : DefaultSkin {

        public PlayerDefaultSkin() : base(SkinType.Player, SkinId.Default) { }
    }
}
