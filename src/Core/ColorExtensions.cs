using UnityEngine;
using UnityEngine.UI;

namespace UnityGame.Core
{
    /// <summary>
    /// Sets the alpha of a renderer's or text's colour, keeping its red, green and blue.
    /// </summary>
    public static class ColorExtensions
    {
        public static void SetColorA(this SpriteRenderer self, float a)
        {
            var color = self.color;
            color.a = a;
            self.color = color;
        }

        public static void SetColorA(this TextMesh self, float a)
        {
            var color = self.color;
            color.a = a;
            self.color = color;
        }

        public static void SetColorA(this Text self, float a)
        {
            var color = self.color;
            color.a = a;
            self.color = color;
        }
    }
}
