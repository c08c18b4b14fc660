using UnityEngine;
using UnityEngine.UI;

namespace UnityGame.Core
{
    /// <summary>
    /// Shortcuts for the components and children of a GameObject.
    /// </summary>
    public static class GameObjectExtensions
    {
        /// <summary>
        /// The object's Button.
        /// </summary>
        public static Button GetButton(this GameObject self)
        {
            return self.GetComponent<Button>();
        }

        /// <summary>
        /// The object's Image.
        /// </summary>
        public static Image GetImage(this GameObject self)
        {
            return self.GetComponent<Image>();
        }

        /// <summary>
        /// The object's Text.
        /// </summary>
        public static Text GetText(this GameObject self)
        {
            return self.GetComponent<Text>();
        }

        /// <summary>
        /// The first Text on the object or below it, active or not, e.g. a button's label.
        /// </summary>
        public static Text GetChildText(this GameObject self)
        {
            return self.GetComponentInChildren<Text>(true);
        }

        /// <summary>
        /// The object's RectTransform.
        /// </summary>
        public static RectTransform GetRectTransform(this GameObject self)
        {
            return self.GetComponent<RectTransform>();
        }

        /// <summary>
        /// The object's SpriteRenderer.
        /// </summary>
        public static SpriteRenderer GetSpriteRenderer(this GameObject self)
        {
            return self.GetComponent<SpriteRenderer>();
        }

        /// <summary>
        /// Finds a descendant by name at any depth, active or not, searching each child's subtree
        /// in order; null when there is none.
        /// </summary>
        public static GameObject FindEx(this GameObject self, string name)
        {
            foreach (Transform child in self.transform)
            {
                if (child.name == name)
                {
                    return child.gameObject;
                }

                var found = child.gameObject.FindEx(name);
                if (found != null)
                {
                    return found;
                }
            }
            return null;
        }
    }
}
