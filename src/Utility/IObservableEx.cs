using System;

namespace UnityGame.Utility
{
    /// <summary>
    /// A component that publishes a stream of values, looked up by this interface.
    /// </summary>
    public interface IObservableEx<T>
    {
        /// <summary>
        /// The stream of values.
        /// </summary>
        IObservable<T> OnStream();
    }
}
