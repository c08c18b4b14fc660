// Part of the plain Unity engine stand-in: the world shape of a 2D collider (circle or oriented box) and its overlap and segment tests.
namespace UnityEngine
{
    internal struct Shape2D
    {
        private bool _IsCircle;
        private Vector2 _Center;
        private float _Radius;
        private Vector2 _AxisX;
        private Vector2 _AxisY;
        private float _HalfX;
        private float _HalfY;

        public static Shape2D Circle(Vector2 center, float radius)
        {
            return new Shape2D { _IsCircle = true, _Center = center, _Radius = radius };
        }

        public static Shape2D Box(Vector2 center, Vector2 axisX, float halfX, float halfY)
        {
            return new Shape2D { _Center = center, _AxisX = axisX, _AxisY = new Vector2(-axisX.y, axisX.x), _HalfX = halfX, _HalfY = halfY };
        }

        private Vector2 ToLocal(Vector2 p)
        {
            var d = p - _Center;
            return new Vector2(Vector2.Dot(d, _AxisX), Vector2.Dot(d, _AxisY));
        }

        public bool Contains(Vector2 p)
        {
            if (_IsCircle) return (p - _Center).sqrMagnitude <= _Radius * _Radius;
            var l = ToLocal(p);
            return Mathf.Abs(l.x) <= _HalfX && Mathf.Abs(l.y) <= _HalfY;
        }

        public bool OverlapsCircle(Vector2 center, float radius)
        {
            if (_IsCircle) return (center - _Center).sqrMagnitude <= (radius + _Radius) * (radius + _Radius);
            var l = ToLocal(center);
            var dx = l.x - Mathf.Clamp(l.x, -_HalfX, _HalfX);
            var dy = l.y - Mathf.Clamp(l.y, -_HalfY, _HalfY);
            return dx * dx + dy * dy <= radius * radius;
        }

        public static bool Overlap(Shape2D a, Shape2D b)
        {
            if (a._IsCircle) return b.OverlapsCircle(a._Center, a._Radius);
            if (b._IsCircle) return a.OverlapsCircle(b._Center, b._Radius);
            // Separating axis test on the four box axes.
            return !Separated(a, b, a._AxisX) && !Separated(a, b, a._AxisY) && !Separated(a, b, b._AxisX) && !Separated(a, b, b._AxisY);
        }

        private static bool Separated(Shape2D a, Shape2D b, Vector2 n)
        {
            var ra = a._HalfX * Mathf.Abs(Vector2.Dot(a._AxisX, n)) + a._HalfY * Mathf.Abs(Vector2.Dot(a._AxisY, n));
            var rb = b._HalfX * Mathf.Abs(Vector2.Dot(b._AxisX, n)) + b._HalfY * Mathf.Abs(Vector2.Dot(b._AxisY, n));
            return Mathf.Abs(Vector2.Dot(b._Center - a._Center, n)) > ra + rb;
        }

        // The first point where the segment from + t * delta (t in 0..1) meets the shape; a start inside hits at t = 0.
        public bool Segment(Vector2 from, Vector2 delta, out float t)
        {
            t = 0f;
            if (Contains(from)) return true;
            if (delta.sqrMagnitude == 0f) return false;
            return _IsCircle ? SegmentCircle(from, delta, out t) : SegmentBox(from, delta, out t);
        }

        private bool SegmentCircle(Vector2 from, Vector2 delta, out float t)
        {
            t = 0f;
            var f = from - _Center;
            var a = Vector2.Dot(delta, delta);
            var b = 2f * Vector2.Dot(f, delta);
            var c = Vector2.Dot(f, f) - _Radius * _Radius;
            var disc = b * b - 4f * a * c;
            if (disc < 0f) return false;
            t = (-b - Mathf.Sqrt(disc)) / (2f * a);
            if (t < 0f || t > 1f) return false;
            return true;
        }

        private bool SegmentBox(Vector2 from, Vector2 delta, out float t)
        {
            t = 0f;
            var p = ToLocal(from);
            var d = new Vector2(Vector2.Dot(delta, _AxisX), Vector2.Dot(delta, _AxisY));
            var tMin = 0f;
            var tMax = 1f;
            for (var i = 0; i < 2; i++)
            {
                var pi = i == 0 ? p.x : p.y;
                var di = i == 0 ? d.x : d.y;
                var hi = i == 0 ? _HalfX : _HalfY;
                if (Mathf.Abs(di) < 1e-8f)
                {
                    if (Mathf.Abs(pi) > hi) return false;
                    continue;
                }
                var t1 = (-hi - pi) / di;
                var t2 = (hi - pi) / di;
                if (t1 > t2)
                {
                    var tmp = t1;
                    t1 = t2;
                    t2 = tmp;
                }
                if (t1 > tMin) tMin = t1;
                tMax = Mathf.Min(tMax, t2);
                if (tMin > tMax) return false;
            }
            t = tMin;
            return true;
        }
    }
}
