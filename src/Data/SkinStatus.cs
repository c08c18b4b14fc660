namespace UnityGame.Data
{
    /// <summary>
    /// State of a skin in the save data.
    /// </summary>
    public enum SkinStatus
    {
        /// <summary>
        /// Not unlocked yet, e.g. a video skin part way to its amount.
        /// </summary>
        InProgress,
        /// <summary>
        /// Owned.
        /// </summary>
        Done,
    }
}
