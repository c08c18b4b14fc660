// Stands in for the interstitial ad service: showing one prints a line and closes at once.
using System;
using UniRx;

namespace UnityGame.Ad
{
    /// <summary>
    /// Interstitial ads.
    /// </summary>
    public static class AdInterstitial
    {
        /// <summary>
        /// True while an interstitial shows, false when it has closed.
        /// </summary>
        private static readonly Subject<bool> _Showing = new Subject<bool>();

        public static void Show()
        {
            Console.WriteLine("[AdInterstitial] Show");
            _Showing.OnNext(true);
            _Showing.OnNext(false);
        }

        public static IObservable<bool> OnStreamShowing()
        {
            return _Showing;
        }
    }
}
