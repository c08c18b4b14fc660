namespace UnityGame.Data
{
    /// <summary>
    /// Kind of scenery object. The value indexes the scenery prefab's sprite settings.
    /// </summary>
    public enum BgObjectType
    {
        Tree,
        House,
    }
}
