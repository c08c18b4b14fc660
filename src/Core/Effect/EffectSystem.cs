using System.Collections.Generic;
using UnityEngine;

namespace UnityGame.Core.Effect
{
    /// <summary>
    /// Places copies of effect prefabs, chosen by their index in a list set in the scene.
    /// </summary>
    public class EffectSystem : Singleton<EffectSystem>
    {
        /// <summary>
        /// Effect prefabs, indexed by EffectType.
        /// </summary>
        [SerializeField]
        private List<GameObject> _Effects = new List<GameObject>();

        /// <summary>
        /// Creates a copy of an effect prefab at a world position and rotation.
        /// </summary>
        /// <param name="index">Index of the prefab.</param>
        /// <param name="wpos">World position.</param>
        /// <param name="rot">World rotation.</param>
        /// <param name="parent">Parent of the copy, or null for the scene root.</param>
        public void Activate(int index, Vector3 wpos, Quaternion rot, Transform parent)
        {
            var effect = Instantiate(_Effects[index], parent);
            effect.transform.position = wpos;
            effect.transform.rotation = rot;
        }
    }
}
