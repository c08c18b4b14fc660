// Part of the plain Unity engine stand-in: Camera, an orthographic view on the host's Screen size (plain maths, nothing is drawn).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private const float NearClipPlane = 0.3f;

        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private Color m_BackgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
        [SerializeField] private float m_Depth;

        // The first enabled camera on an active object tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (var go in Host.AllLiveObjects)
                {
                    if (!go.activeInHierarchy || !go.CompareTag("MainCamera")) continue;
                    var cam = go.GetComponent<Camera>();
                    if (cam != null && cam.enabled) return cam;
                }
                return null;
            }
        }

        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        public Color backgroundColor
        {
            get { return m_BackgroundColor; }
            set { m_BackgroundColor = value; }
        }

        public float depth
        {
            get { return m_Depth; }
            set { m_Depth = value; }
        }

        public float aspect
        {
            get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; }
        }

        // Screen pixels (origin bottom-left) to world; z is the distance in front of the camera.
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var w = Screen.width == 0 ? 1f : Screen.width;
            var h = Screen.height == 0 ? 1f : Screen.height;
            var local = new Vector3(
                (position.x / w - 0.5f) * 2f * m_OrthographicSize * aspect,
                (position.y / h - 0.5f) * 2f * m_OrthographicSize,
                position.z);
            return transform.position + transform.rotation * local;
        }

        // An orthographic ray starts on the near plane under the screen point and looks along the camera's forward.
        public Ray ScreenPointToRay(Vector3 position)
        {
            var origin = ScreenToWorldPoint(new Vector3(position.x, position.y, NearClipPlane));
            return new Ray(origin, transform.rotation * Vector3.forward);
        }
    }
}
