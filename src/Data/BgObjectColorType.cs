namespace UnityGame.Data
{
    /// <summary>
    /// Colour role of a scenery sprite. The value indexes a level's scenery colours.
    /// </summary>
    public enum BgObjectColorType
    {
        Main,
        Shade,
    }
}
