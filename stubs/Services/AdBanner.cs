// Stands in for the banner ad service: prints one line per call.
using System;

namespace UnityGame.Ad
{
    /// <summary>
    /// Banner ad.
    /// </summary>
    public static class AdBanner
    {
        public static void Show()
        {
            Console.WriteLine("[AdBanner] Show");
        }

        public static void Hide()
        {
            Console.WriteLine("[AdBanner] Hide");
        }
    }
}
