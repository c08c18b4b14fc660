using UnityEngine;

namespace UnityGame.Utility
{
    /// <summary>
    /// Conversions between vector types.
    /// </summary>
    public static class VectorExtensions
    {
        /// <summary>
        /// The x and y of the vector, dropping z.
        /// </summary>
        public static Vector2 Vector2(this Vector3 self)
        {
            return new Vector2(self.x, self.y);
        }
    }
}
