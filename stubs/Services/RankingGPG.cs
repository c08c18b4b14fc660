// Stands in for the Google Play Games leaderboard: prints one line per call.
using System;

namespace UnityGame.Utility
{
    /// <summary>
    /// Leaderboard.
    /// </summary>
    public static class RankingGPG
    {
        public static void PostScore(int score)
        {
            Console.WriteLine("[RankingGPG] PostScore " + score);
        }

        public static void Show()
        {
            Console.WriteLine("[RankingGPG] Show");
        }
    }
}
