/*
 * Detects double taps on this object's 2D collider, hit by a ray from the main camera through the
 * pointer, and publishes the world hit point on separate press and release streams. A qualifying
 * press pair sets a shared isTouch flag that the release stream requires and then clears, so a
 * double release is reported only after a double press on this object.
 */
using System;
using System.Linq;
using UniRx;
using UniRx.Triggers;
using UnityEngine;

namespace UnityGame.Touch
{
    public class DoubleTouch2D : MonoBehaviour, IObservableDoubleTouchDown, IObservableDoubleTouchUp
    {
        private const float IntervalSec = 0.3f;
        
        private Subject<Vector3> _StreamDoubleTouchDown = new Subject<Vector3>();
        private Subject<Vector3> _StreamDoubleTouchUp = new Subject<Vector3>();
        
        void Start ()
        {
            var isTouch = false;
            // Only presses that land on this collider are timed, and the same 0.3 s gap-pair rule
            // as in DoubleClick applies. The raycast is redone after timing to get the current
            // hit, whose Vector2 point converts to a Vector3 with z set to 0.
            this.UpdateAsObservable()
                .Where(_ => Input.GetMouseButtonDown(0))
                .Select(_ => Camera.main.ScreenPointToRay(Input.mousePosition))
                .Select(ray => Physics2D.Raycast(ray.origin, ray.direction))
                .Where(hit => hit.collider?.gameObject == this.gameObject)
                .TimeInterval()
                .Select(t => t.Interval.TotalSeconds)
                .Buffer(2, 1)
                .Where(list => list.Count > 0 && list[0] > IntervalSec)
                .Where(list => list.Count > 1 && list[1] <= IntervalSec)
                .Select(_ => Camera.main.ScreenPointToRay(Input.mousePosition))
                .Select(ray => Physics2D.Raycast(ray.origin, ray.direction))
                .Where(hit => hit.collider?.gameObject == this.gameObject)
                .Do(_ =>
                {
                    isTouch = true;
                })
                .Subscribe(hit =>
                {
                    _StreamDoubleTouchDown.OnNext(hit.point);
                })
                .AddTo(this.gameObject);
            
            this.UpdateAsObservable()
                .Where(_ => Input.GetMouseButtonUp(0))
                .Select(_ => Camera.main.ScreenPointToRay(Input.mousePosition))
                .Select(ray => Physics2D.Raycast(ray.origin, ray.direction))
                .Where(hit => hit.collider?.gameObject == this.gameObject)
                .TimeInterval()
                .Select(t => t.Interval.TotalSeconds)
                .Buffer(2, 1)
                .Where(list => list.Count > 0 && list[0] > IntervalSec)
                .Where(list => list.Count > 1 && list[1] <= IntervalSec)
                .Where(_ => isTouch)
                .Do(_ => isTouch = false)
                .Select(_ => Camera.main.ScreenPointToRay(Input.mousePosition))
                .Select(ray => Physics2D.Raycast(ray.origin, ray.direction))
                .Where(hit => hit.collider?.gameObject == this.gameObject)
                .Subscribe(hit =>
                {
                    _StreamDoubleTouchUp.OnNext(hit.point);
                })
                .AddTo(this.gameObject);
        }

        public IObservable<Vector3> OnDoubleTouchDown() => _StreamDoubleTouchDown;

        public IObservable<Vector3> OnDoubleTouchUp() => _StreamDoubleTouchUp;
    }
}
