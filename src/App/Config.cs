namespace UnityGame.App
{
    /// <summary>
    /// Settings of this launch of the app.
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// True when this launch is the app's first, as the save data told when the game scene
        /// started.
        /// </summary>
        public static bool IsFirstBoot;
    }
}
