using System;
using UniRx;

namespace UnityGame.Utility
{
    /// <summary>
    /// An object that a <see cref="Pooler{T, TInfo}"/> hands out and takes back.
    /// </summary>
    /// <typeparam name="TInfo">What the object is placed from on each use</typeparam>
    public interface IPoolObject<TInfo>
    {
        /// <summary>
        /// Called by the pooler each time the object is handed out, with the info for this use.
        /// </summary>
        void Activate(TInfo info);

        /// <summary>
        /// Fires when the object is done with its current use, so the pooler may reuse it.
        /// </summary>
        IObservable<Unit> OnFinishStream();
    }
}
