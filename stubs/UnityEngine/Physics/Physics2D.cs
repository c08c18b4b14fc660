// Part of the plain Unity engine stand-in: Physics2D queries (OverlapCircle, Linecast, Raycast) over the live colliders, and
// the per-frame trigger Enter/Stay/Exit messages between a Rigidbody2D's colliders and the colliders they overlap.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only collider and point are filled here; Unity's hit also carries normal, distance and
    /// fraction, and converts to bool by whether a collider was hit.
    /// </summary>
    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
    }

    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        public const int AllLayers = -1;

        // Pairs overlapping at the last step, in the order they began.
        private static List<Pair> _Touching = new List<Pair>();

        private struct Pair : System.IEquatable<Pair>
        {
            public Collider2D A;
            public Collider2D B;

            public bool Equals(Pair other)
            {
                return (ReferenceEquals(A, other.A) && ReferenceEquals(B, other.B)) || (ReferenceEquals(A, other.B) && ReferenceEquals(B, other.A));
            }

            public override bool Equals(object obj)
            {
                return obj is Pair other && Equals(other);
            }

            public override int GetHashCode()
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(A) ^ System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(B);
            }
        }

        // Enabled colliders on active scene objects, in hierarchy creation order.
        private static List<Collider2D> LiveColliders(int layerMask)
        {
            var list = new List<Collider2D>();
            foreach (var go in Host.AllLiveObjects)
            {
                if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
                foreach (var c in go.GetComponents<Collider2D>())
                {
                    if (c.enabled) list.Add(c);
                }
            }
            return list;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            foreach (var c in LiveColliders(layerMask))
            {
                if (c.WorldShape().OverlapsCircle(point, radius)) return c;
            }
            return null;
        }

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers)
        {
            return Cast(start, end - start, layerMask);
        }

        // A zero direction tests the origin point, as Unity's Raycast with Vector2.zero does.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            // An infinite distance becomes a 1e6-unit segment here, so colliders farther away are
            // missed; Unity's cast has no such limit.
            var length = float.IsInfinity(distance) ? 1e6f : distance;
            var delta = direction.sqrMagnitude > 0f ? direction.normalized * length : Vector2.zero;
            return Cast(origin, delta, layerMask);
        }

        private static RaycastHit2D Cast(Vector2 from, Vector2 delta, int layerMask)
        {
            var best = new RaycastHit2D();
            var bestT = float.MaxValue;
            foreach (var c in LiveColliders(layerMask))
            {
                float t;
                if (!c.WorldShape().Segment(from, delta, out t) || t >= bestT) continue;
                bestT = t;
                best = new RaycastHit2D { collider = c, point = from + delta * t };
            }
            return best;
        }

        // Runs once a frame from the host loop (after Start, before Update).
        internal static void Step()
        {
            // Unity instead steps 2D physics and sends these messages in the fixed-timestep loop,
            // which may run zero or several times in one frame.
            var colliders = LiveColliders(AllLayers);
            var shapes = new Shape2D[colliders.Count];
            var bodies = new Rigidbody2D[colliders.Count];
            for (var i = 0; i < colliders.Count; i++)
            {
                shapes[i] = colliders[i].WorldShape();
                bodies[i] = colliders[i].attachedRigidbody;
            }

            var now = new List<Pair>();
            var nowSet = new HashSet<Pair>();
            for (var i = 0; i < colliders.Count; i++)
            {
                if (bodies[i] == null) continue;
                for (var j = 0; j < colliders.Count; j++)
                {
                    if (i == j || ReferenceEquals(bodies[i], bodies[j])) continue;
                    // Pairs with no trigger are skipped, so no collision messages such as
                    // OnCollisionEnter2D are sent here, unlike Unity, which sends them for
                    // touching solid colliders.
                    if (!colliders[i].isTrigger && !colliders[j].isTrigger) continue;
                    var pair = new Pair { A = colliders[i], B = colliders[j] };
                    if (nowSet.Contains(pair) || !Shape2D.Overlap(shapes[i], shapes[j])) continue;
                    now.Add(pair);
                    nowSet.Add(pair);
                }
            }

            var before = new HashSet<Pair>(_Touching);
            var ended = _Touching.FindAll(x => !nowSet.Contains(x));
            _Touching = now;
            foreach (var pair in now)
            {
                Send(before.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D", pair);
            }
            foreach (var pair in ended)
            {
                Send("OnTriggerExit2D", pair);
            }
        }

        private static void Send(string message, Pair pair)
        {
            SendTo(pair.A, message, pair.B);
            SendTo(pair.B, message, pair.A);
        }

        // Unity tells the collider's object and, when the body sits on another object, the body's object too.
        private static void SendTo(Collider2D self, string message, Collider2D other)
        {
            if (self == null) return;
            var go = self.gameObject;
            if (go.activeInHierarchy) go.SendMessageToComponents(message, other);
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != go && body.gameObject.activeInHierarchy) body.gameObject.SendMessageToComponents(message, other);
        }

        internal static void ResetState()
        {
            _Touching = new List<Pair>();
            LayerMask.ResetNames();
        }
    }
}
