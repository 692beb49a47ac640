namespace Skins
{
    /// <summary>
    /// A skin of one type; it is selected when it is its type's current skin.
    /// </summary>
    public abstract class Skin
    {
        public SkinId Id { get; private set; }
        public SkinType Type { get; private set; }

        protected Skin(SkinType type, SkinId id)
        {
            Type = type;
            Id = id;
        }

        public abstract bool IsUnlocked();

        public bool IsSelected()
        {
            return SkinsManager.Instance.GetCurrentSkinForType(Type) == this;
        }

        /// <summary>
        /// The unlocking progress to show, or null when the skin counts none.
        /// </summary>
        public virtual string GetProgress()
        {
            return null;
        }
    }
}
