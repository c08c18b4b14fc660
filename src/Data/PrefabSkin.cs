/*
 * Holds a skin's thumbnail sprite and its animator override controller.
 */
using UnityEngine;

namespace UnityGame.Data
{
    public class PrefabSkin : MonoBehaviour
    {
        public Sprite Thumbnail;
        public AnimatorOverrideController Controller;
    }
}
