/*
 * Each setter copies the world position, changes one axis and writes the copy back; each adder
 * adds its offset to the current axis value and hands the sum to the matching setter.
 */
using UnityEngine;

namespace UnityGame.Core
{
    /// <summary>
    /// Sets or moves one axis of a Transform's world position.
    /// </summary>
    public static class TransformExtensions
    {
        public static void SetPositionX(this Transform self, float x)
        {
            var pos = self.position;
            pos.x = x;
            // Vector3 is a struct, so changing pos alone leaves the Transform unmoved until this
            // write.
            self.position = pos;
        }

        public static void SetPositionY(this Transform self, float y)
        {
            var pos = self.position;
            pos.y = y;
            self.position = pos;
        }

        public static void AddPositionX(this Transform self, float x)
        {
            SetPositionX(self, self.position.x + x);
        }

        public static void AddPositionY(this Transform self, float y)
        {
            SetPositionY(self, self.position.y + y);
        }
    }
}
