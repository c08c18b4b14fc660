// Part of the plain Unity engine stand-in: Transform and RectTransform (hierarchy and TRS through the parent chain).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform _Parent;
        internal readonly List<Transform> _Children = new List<Transform>();
        internal Vector3 _LocalPosition = Vector3.zero;
        internal Quaternion _LocalRotation = Quaternion.identity;
        internal Vector3 _LocalScale = Vector3.one;

        internal Transform()
        {
        }

        public Vector3 localPosition
        {
            get { return _LocalPosition; }
            set { _LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return _LocalRotation; }
            set { _LocalRotation = value; }
        }

        public Vector3 localScale
        {
            get { return _LocalScale; }
            set { _LocalScale = value; }
        }

        public Vector3 position
        {
            get { return _Parent is null ? _LocalPosition : _Parent.TransformPoint(_LocalPosition); }
            set { _LocalPosition = _Parent is null ? value : _Parent.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return _Parent is null ? _LocalRotation : _Parent.rotation * _LocalRotation; }
            set { _LocalRotation = _Parent is null ? value : Quaternion.Inverse(_Parent.rotation) * value; }
        }

        public Vector3 lossyScale
        {
            get { return _Parent is null ? _LocalScale : Mul(_Parent.lossyScale, _LocalScale); }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            return position + rotation * Mul(lossyScale, p);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var v = Quaternion.Inverse(rotation) * (p - position);
            return new Vector3(Div(v.x, s.x), Div(v.y, s.y), Div(v.z, s.z));
        }

        public Transform parent
        {
            get { return _Parent; }
        }

        public Transform root
        {
            get
            {
                var t = this;
                while (t._Parent is not null)
                {
                    t = t._Parent;
                }
                return t;
            }
        }

        public int childCount
        {
            get { return _Children.Count; }
        }

        public Transform GetChild(int index)
        {
            return _Children[index];
        }

        public void SetParent(Transform parent)
        {
            SetParent(parent, true);
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (ReferenceEquals(parent, _Parent))
            {
                return;
            }
            for (var t = parent; !ReferenceEquals(t, null); t = t._Parent)
            {
                // Parenting a transform under itself or under one of its own descendants is
                // dropped silently here; Unity refuses it too, but it logs an error.
                if (ReferenceEquals(t, this))
                {
                    return;
                }
            }
            var wasActive = gameObject.activeInHierarchy;
            var pos = position;
            var rot = rotation;
            var scale = lossyScale;
            var sceneBefore = root.gameObject._Scene;
            if (_Parent is not null)
            {
                _Parent._Children.Remove(this);
            }
            _Parent = parent;
            if (!ReferenceEquals(parent, null))
            {
                parent._Children.Add(this);
            }
            else
            {
                gameObject._Scene = sceneBefore;
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                var ps = _Parent is null ? Vector3.one : _Parent.lossyScale;
                _LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            var nowActive = gameObject.activeInHierarchy;
            if (!wasActive && nowActive)
            {
                Lifecycle.ActivateTree(gameObject);
            }
            else if (wasActive && !nowActive)
            {
                Lifecycle.DeactivateTree(gameObject);
            }
        }

        // A name, or a path of names separated by '/', below this transform.
        public Transform Find(string path)
        {
            var t = this;
            foreach (var part in path.Split('/'))
            {
                Transform found = null;
                foreach (var c in t._Children)
                {
                    if (c.gameObject.name == part)
                    {
                        found = c;
                        break;
                    }
                }
                if (found == null)
                {
                    return null;
                }
                t = found;
            }
            return t;
        }

        public IEnumerator GetEnumerator()
        {
            return _Children.ToArray().GetEnumerator();
        }

        // Replaces the plain Transform of go by a RectTransform that keeps its place in the hierarchy.
        internal static RectTransform MakeRect(GameObject go)
        {
            var old = go.transform;
            var r = new RectTransform();
            r._GameObject = go;
            r.CopyFrom(old);
            r._Parent = old._Parent;
            r._Children.AddRange(old._Children);
            foreach (var c in r._Children)
            {
                c._Parent = r;
            }
            if (old._Parent is not null)
            {
                old._Parent._Children[old._Parent._Children.IndexOf(old)] = r;
            }
            go._Components[0] = r;
            old._Destroyed = true;
            return r;
        }

        internal virtual void CopyFrom(Transform src)
        {
            _LocalPosition = src._LocalPosition;
            _LocalRotation = src._LocalRotation;
            _LocalScale = src._LocalScale;
        }

        static Vector3 Mul(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);

        internal RectTransform()
        {
        }

        public Rect rect
        {
            // Unity's rect size also includes the span between the anchors; here it is sizeDelta
            // alone, placed around the pivot, so the default 100 by 100 sizeDelta with pivot (0.5,
            // 0.5) gives a rect at x = -50, y = -50.
            get { return new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y); }
        }

        internal override void CopyFrom(Transform src)
        {
            base.CopyFrom(src);
            if (src is RectTransform r)
            {
                sizeDelta = r.sizeDelta;
                pivot = r.pivot;
            }
        }
    }
}
