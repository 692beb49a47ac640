namespace Skins
{
    public enum SkinId
    {
        Default,
        Red,
        Blue,
        Gold
    }
}
