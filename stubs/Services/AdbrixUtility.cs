// Stands in for the Adbrix analytics service (IGAWorks): prints each event sent.
using System;

namespace UnityGame.Utility
{
    /// <summary>
    /// Analytics events.
    /// </summary>
    public static class AdbrixUtility
    {
        public static void SendFirstTime(string activityName)
        {
            Console.WriteLine("[Adbrix] SendFirstTime " + activityName);
        }

        public static void SendRetention(string activityName)
        {
            Console.WriteLine("[Adbrix] SendRetention " + activityName);
        }
    }
}
