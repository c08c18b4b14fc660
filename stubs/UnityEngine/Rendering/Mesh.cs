// Part of the plain Unity engine stand-in: Mesh, Texture, Sprite (a blank quad placeholder), Material and MaterialPropertyBlock; they hold their values.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Mesh : Object
    {
        private Vector3[] _Vertices = new Vector3[0];
        private Vector2[] _Uv = new Vector2[0];
        private Vector2[] _Uv2 = new Vector2[0];
        private int[] _Triangles = new int[0];

        // Arrays are copied in and out, as Unity does.
        public Vector3[] vertices
        {
            get { return (Vector3[])_Vertices.Clone(); }
            set { _Vertices = (Vector3[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])_Uv.Clone(); }
            set { _Uv = (Vector2[])value.Clone(); }
        }

        public Vector2[] uv2
        {
            get { return (Vector2[])_Uv2.Clone(); }
            set { _Uv2 = (Vector2[])value.Clone(); }
        }

        public int[] triangles
        {
            get { return (int[])_Triangles.Clone(); }
            set { _Triangles = (int[])value.Clone(); }
        }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public sealed class Sprite : Object
    {
        private Texture2D _Texture;
        private Rect _Rect;
        private Vector2 _Pivot;
        private float _PixelsPerUnit;

        private Sprite() { }

        // pivot is normalised (0.5, 0.5 = centre), as Unity's Sprite.Create takes it.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { _Texture = texture, _Rect = rect, _Pivot = pivot, _PixelsPerUnit = pixelsPerUnit };
        }

        public Texture2D texture
        {
            get { return _Texture; }
        }

        public Rect rect
        {
            get { return _Rect; }
        }

        // The quad in local units around the pivot: bottom-left, top-left, top-right, bottom-right.
        public Vector2[] vertices
        {
            get
            {
                var x0 = -_Pivot.x * _Rect.width / _PixelsPerUnit;
                var y0 = -_Pivot.y * _Rect.height / _PixelsPerUnit;
                var x1 = x0 + _Rect.width / _PixelsPerUnit;
                var y1 = y0 + _Rect.height / _PixelsPerUnit;
                return new[] { new Vector2(x0, y0), new Vector2(x0, y1), new Vector2(x1, y1), new Vector2(x1, y0) };
            }
        }

        // The sprite's rect in the texture, normalised, matching the vertices.
        public Vector2[] uv
        {
            get
            {
                var w = _Texture == null || _Texture.width == 0 ? 1f : _Texture.width;
                var h = _Texture == null || _Texture.height == 0 ? 1f : _Texture.height;
                var u0 = _Rect.xMin / w;
                var v0 = _Rect.yMin / h;
                var u1 = _Rect.xMax / w;
                var v1 = _Rect.yMax / h;
                return new[] { new Vector2(u0, v0), new Vector2(u0, v1), new Vector2(u1, v1), new Vector2(u1, v0) };
            }
        }

        public ushort[] triangles
        {
            // Always the two triangles of one quad here; Unity returns the sprite's generated
            // mesh, which a tight mesh can make larger.
            get { return new ushort[] { 0, 1, 2, 2, 3, 0 }; }
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name)
        {
            // Always gives a new shader here; Unity returns null when no shader has that name.
            return new Shader { name = name };
        }
    }

    public class Material : Object
    {
        /// <summary>
        /// The shader is ignored here; a Unity material keeps it as its shader.
        /// </summary>
        public Material(Shader shader)
        {
        }
    }

    public sealed class MaterialPropertyBlock
    {
        private readonly Dictionary<string, Texture> _Textures = new Dictionary<string, Texture>();

        public void SetTexture(string name, Texture value)
        {
            _Textures[name] = value;
        }
    }
}
