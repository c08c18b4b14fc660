// Stands in for the rewarded video ad service: a video is always available and, when shown, is
// watched to the end at once. Prints one line per call.
using System;
using UniRx;

namespace UnityGame.Ad
{
    /// <summary>
    /// Rewarded video ads.
    /// </summary>
    public static class AdVideo
    {
        /// <summary>
        /// True while a video shows, false when it has closed.
        /// </summary>
        private static readonly Subject<bool> _Showing = new Subject<bool>();

        /// <summary>
        /// Shows a video; it is watched to the end, so <paramref name="onFinished"/> runs.
        /// </summary>
        public static void Show(Action onFinished)
        {
            Console.WriteLine("[AdVideo] Show (watched to the end)");
            _Showing.OnNext(true);
            onFinished?.Invoke();
            _Showing.OnNext(false);
        }

        /// <summary>
        /// Whether a video can be shown: always true.
        /// </summary>
        public static IObservable<bool> OnStream()
        {
            return Observable.Return(true);
        }

        /// <summary>
        /// Showing state: true when a video starts, false when it closes.
        /// </summary>
        public static IObservable<bool> OnStreamShowing()
        {
            return _Showing;
        }
    }
}
