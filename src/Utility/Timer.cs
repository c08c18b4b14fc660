using System;
using UniRx;
using UnityEngine;

namespace UnityGame.Utility
{
    /// <summary>
    /// Delayed calls tied to a GameObject's life.
    /// </summary>
    public static class Timer
    {
        /// <summary>
        /// Calls <paramref name="action"/> after <paramref name="seconds"/> of scaled time, unless
        /// <paramref name="owner"/> is destroyed first.
        /// </summary>
        /// <returns>Disposing it cancels the call</returns>
        public static IDisposable Set(GameObject owner, float seconds, Action action)
        {
            return Observable
                .Timer(TimeSpan.FromSeconds(seconds))
                .Subscribe(_ => action())
                .AddTo(owner);
        }
    }
}
