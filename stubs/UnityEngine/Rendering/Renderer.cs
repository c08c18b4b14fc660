// Part of the plain Unity engine stand-in: Renderer and the renderers the game uses (hold their values; nothing is drawn).
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private int m_SortingOrder;
        [System.NonSerialized] private MaterialPropertyBlock _Properties;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public int sortingOrder
        {
            get { return m_SortingOrder; }
            set { m_SortingOrder = value; }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            _Properties = properties;
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private Color m_Color = Color.white;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public class TrailRenderer : Renderer
    {
        [SerializeField] private Gradient m_ColorGradient = new Gradient();

        public Gradient colorGradient
        {
            get { return m_ColorGradient; }
            set { m_ColorGradient = value; }
        }

        /// <summary>
        /// Empty here; Unity's Clear removes every point of the trail.
        /// </summary>
        public void Clear()
        {
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;

        public Mesh sharedMesh
        {
            get { return m_Mesh; }
            set { m_Mesh = value; }
        }
    }

    public class TextMesh : Component
    {
        [SerializeField] private string m_Text = "";
        [SerializeField] private Color m_Color = Color.white;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public class ParticleSystem : Component
    {
        [System.NonSerialized] private bool _Playing;

        /// <summary>
        /// Stays true here until Stop is called; in Unity it also turns false once a non-looping
        /// system has finished playing.
        /// </summary>
        public bool isPlaying
        {
            get { return _Playing; }
        }

        public void Play()
        {
            _Playing = true;
        }

        public void Stop()
        {
            _Playing = false;
        }
    }
}
