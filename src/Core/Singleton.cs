using UnityEngine;

namespace UnityGame.Core
{
    /// <summary>
    /// A behaviour that has one object in the loaded scenes. Instance is that object: the one that
    /// registered itself in Awake, or else the first object of the type found in the scenes, so it
    /// can be read from any Awake, and by subclasses that declare an Awake of their own.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        /// <summary>
        /// The object found or registered last; a destroyed object compares equal to null and is
        /// looked up again.
        /// </summary>
        private static T _Instance;

        /// <summary>
        /// The scene's object of this type, or null when there is none.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = FindObjectOfType<T>();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Registers this object as the instance unless another live one holds the place.
        /// </summary>
        protected virtual void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this as T;
            }
        }
    }
}
