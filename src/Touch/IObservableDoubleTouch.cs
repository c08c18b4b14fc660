using System;
using UnityEngine;

namespace UnityGame.Touch
{
    /// <summary>
    /// Streams the world point of the second touch of a double touch on the object.
    /// </summary>
    public interface IObservableDoubleTouchDown
    {
        IObservable<Vector3> OnDoubleTouchDown();
    }

    /// <summary>
    /// Streams the world point of the second release of a double touch on the object.
    /// </summary>
    public interface IObservableDoubleTouchUp
    {
        IObservable<Vector3> OnDoubleTouchUp();
    }
}
