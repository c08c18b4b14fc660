// Part of the plain Unity engine stand-in: 2D colliders placed by their transforms (box as an oriented rectangle, circle scaled by the larger of x/y scale) and Rigidbody2D.
namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        [SerializeField] private bool m_IsTrigger;

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        public Rigidbody2D attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody2D>(); }
        }

        internal Vector2 WorldCenter()
        {
            var p = transform.position;
            return new Vector2(p.x, p.y);
        }

        internal abstract Shape2D WorldShape();
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = Vector2.one;

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        internal override Shape2D WorldShape()
        {
            var t = transform;
            var s = t.lossyScale;
            var right = t.rotation * Vector3.right;
            var axis = new Vector2(right.x, right.y);
            axis = axis.sqrMagnitude > 0f ? axis.normalized : Vector2.right;
            return Shape2D.Box(WorldCenter(), axis, Mathf.Abs(m_Size.x * s.x) * 0.5f, Mathf.Abs(m_Size.y * s.y) * 0.5f);
        }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] private float m_Radius = 0.5f;

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal override Shape2D WorldShape()
        {
            var s = transform.lossyScale;
            return Shape2D.Circle(WorldCenter(), m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)));
        }
    }

    // No dynamics: the body is where its transform is.
    public class Rigidbody2D : Component
    {

        public Vector2 position
        {
            get
            {
                var p = transform.position;
                return new Vector2(p.x, p.y);
            }
        }
    }

    // Types that only pass through UniRx's triggers.
    public class Collision2D { }
    public class Collision { }
    public class Collider : Component { }
    public class Joint2D : Behaviour { }
}
