// Part of the plain Unity engine stand-in: uGUI's VertexHelper (the vertices a Graphic builds, as mesh effects see them).
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        private readonly List<UIVertex> _Vertices = new List<UIVertex>();
        private readonly List<int> _Indices = new List<int>();

        internal List<UIVertex> Vertices
        {
            get { return _Vertices; }
        }

        public int currentVertCount
        {
            get { return _Vertices.Count; }
        }

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex = _Vertices[i];
        }

        public void SetUIVertex(UIVertex vertex, int i)
        {
            _Vertices[i] = vertex;
        }

        /// <summary>
        /// Unity's AddVert also gives the vertex a default normal and tangent; this stub sets only
        /// position, colour and uv0.
        /// </summary>
        public void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            var v = UIVertex.simpleVert;
            v.position = position;
            v.color = color;
            v.uv0 = uv0;
            _Vertices.Add(v);
        }

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            _Indices.Add(idx0);
            _Indices.Add(idx1);
            _Indices.Add(idx2);
        }
    }
}
