// Part of the plain Unity engine stand-in: Rect, an axis-aligned 2D rectangle (position and size).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }

        public Vector2 size
        {
            get => new Vector2(width, height);
        }

        /// <summary>
        /// Unlike Unity, whose xMin is x and xMax is x + width, these take the lesser and greater
        /// edge: x 4 with width -3 gives xMin 1 and xMax 4 here, but 4 and 1 in Unity.
        /// </summary>
        public float xMin
        {
            get => Mathf.Min(x, x + width);
        }

        public float yMin
        {
            get => Mathf.Min(y, y + height);
        }

        public float xMax
        {
            get => Mathf.Max(x, x + width);
        }

        public float yMax
        {
            get => Mathf.Max(y, y + height);
        }
    }
}
