using System;
using UnityEngine;

namespace UnityGame.Touch
{
    /// <summary>
    /// Streams the screen position of the second press of a double click.
    /// </summary>
    public interface IObservableDoubleClickDown
    {
        IObservable<Vector3> OnDoubleClickDown();
    }

    /// <summary>
    /// Streams the screen position of the second release of a double click.
    /// </summary>
    public interface IObservableDoubleClickUp
    {
        IObservable<Vector3> OnDoubleClickUp();
    }
}
