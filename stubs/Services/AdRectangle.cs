// Stands in for the rectangle (medium) ad service: prints one line per call.
using System;

namespace UnityGame.Ad
{
    /// <summary>
    /// Rectangle ad.
    /// </summary>
    public static class AdRectangle
    {
        public static void Show()
        {
            Console.WriteLine("[AdRectangle] Show");
        }

        public static void Hide()
        {
            Console.WriteLine("[AdRectangle] Hide");
        }
    }
}
