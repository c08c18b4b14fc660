namespace UnityGame.App.Manager
{
    /// <summary>
    /// シーンイベント. Steps of a scene change, in the order they are sent.
    /// </summary>
    public enum SceneEvent
    {
        /// <summary>
        /// A scene starts loading.
        /// </summary>
        PreLoad,
        /// <summary>
        /// The loaded scene exists and fades in.
        /// </summary>
        Loaded,
        /// <summary>
        /// The scene has faded in.
        /// </summary>
        Showed,
        /// <summary>
        /// Going back: the scenes above the named one fade out.
        /// </summary>
        Hide,
        /// <summary>
        /// The scenes above the named one are gone.
        /// </summary>
        Hidden,
    }
}
