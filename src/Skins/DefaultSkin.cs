namespace Skins
{
    /// <summary>
    /// A skin that is always unlocked.
    /// </summary>
    public class DefaultSkin : Skin
    {
        public DefaultSkin(SkinType type, SkinId id) : base(type, id) { }

        public override bool IsUnlocked()
        {
            return true;
        }
    }
}
