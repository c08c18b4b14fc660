/*
 * Detects double clicks of the left mouse button and publishes the screen position in pixels
 * through two streams: one for the second press and one for the second release, each timed
 * independently.
 */
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace UnityGame.Touch
{
    public class DoubleClick : MonoBehaviour, IObservableDoubleClickDown, IObservableDoubleClickUp
    {
        private const float IntervalSec = 0.3f;

        private Subject<Vector3> _StreamDoubleClickDown = new Subject<Vector3>();
        private Subject<Vector3> _StreamDoubleClickUp = new Subject<Vector3>();
        
        void Start ()
        {
            // Uses sliding pairs of gaps between presses and fires when the earlier gap exceeds
            // 0.3 s and the later one is at most 0.3 s. Clicks at 1.0 s and 1.2 s after a pause
            // fire once, but a third click at 1.35 s does not, because its gap pair is 0.2 and
            // 0.15. The Count checks cover partial buffers.
            this.gameObject.UpdateAsObservable()
                .Where(_ => Input.GetMouseButtonDown(0))
                .TimeInterval()
                .Select(t => t.Interval.TotalSeconds)
                .Buffer(2, 1)
                .Where(list => list.Count > 0 && list[0] > IntervalSec)
                .Where(list => list.Count > 1 && list[1] <= IntervalSec)
                .Subscribe(_ =>
                {
                    _StreamDoubleClickDown.OnNext(Input.mousePosition);
                })
                .AddTo(this.gameObject);
            
            this.gameObject.UpdateAsObservable()
                .Where(_ => Input.GetMouseButtonUp(0))
                .TimeInterval()
                .Select(t => t.Interval.TotalSeconds)
                .Buffer(2, 1)
                .Where(list => list.Count > 0 && list[0] > IntervalSec)
                .Where(list => list.Count > 1 && list[1] <= IntervalSec)
                .Subscribe(_ =>
                {
                    _StreamDoubleClickUp.OnNext(Input.mousePosition);
                })
                .AddTo(this.gameObject);
        }

        public IObservable<Vector3> OnDoubleClickDown() => _StreamDoubleClickDown;

        public IObservable<Vector3> OnDoubleClickUp() => _StreamDoubleClickUp;
    }
}
