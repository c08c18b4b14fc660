using System;
using UniRx;
using UnityEngine;

namespace UnityGame.Core.UI
{
    /// <summary>
    /// Behaviour that can put off work to the next frame.
    /// </summary>
    public class ActionBase : MonoBehaviour
    {
        /// <summary>
        /// Runs the action on the next frame, unless this object is destroyed first.
        /// </summary>
        protected void NextFrameAction(Action action)
        {
            Observable.NextFrame()
                .Subscribe(_ => action())
                .AddTo(this);
        }
    }
}
