namespace UnityGame.Data
{
    /// <summary>
    /// State of a released achievement. The value indexes the achievement item's backgrounds and
    /// actions.
    /// </summary>
    public enum AchievementStatus
    {
        /// <summary>
        /// The one being worked on: the recorder checks it, and it can be skipped for coins.
        /// </summary>
        InProgress,
        /// <summary>
        /// Given up for coins, without its reward. Its background also stands for achievements
        /// not yet released.
        /// </summary>
        Skipped,
        /// <summary>
        /// Achieved; its reward waits to be claimed.
        /// </summary>
        Done,
        /// <summary>
        /// Reward claimed.
        /// </summary>
        Complete,
        /// <summary>
        /// The in-progress one as its skip action calls it: the same state as InProgress.
        /// </summary>
        LockSkip = InProgress,
    }
}
