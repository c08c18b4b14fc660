// Part of the plain Unity engine stand-in: UnityEngine.Object (identity, cloning, destruction, lookup).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;

        readonly int _Id = ++s_NextId;
        string _Name = "";

        // Set while the object is being torn down (hidden from Find), then destroyed (compares == null).
        internal bool _Destroying;
        internal bool _Destroyed;

        public string name
        {
            get { return this is Component c ? c.gameObject.name : _Name; }
            set
            {
                if (this is Component c)
                {
                    c.gameObject.name = value;
                }
                else
                {
                    _Name = value;
                }
            }
        }

        public override int GetHashCode()
        {
            return _Id;
        }

        public override bool Equals(object other)
        {
            var o = other as Object;
            if (other != null && o == null)
            {
                return false;
            }
            return this == o;
        }

        static bool IsAlive(Object o)
        {
            return !ReferenceEquals(o, null) && !o._Destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            if (ReferenceEquals(a, b))
            {
                return true;
            }
            if (ReferenceEquals(a, null))
            {
                return !IsAlive(b);
            }
            if (ReferenceEquals(b, null))
            {
                return !IsAlive(a);
            }
            return false;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return IsAlive(o);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, false);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Cloner.Clone(original, parent, true);
        }

        public static void Destroy(Object obj)
        {
            if (IsAlive(obj))
            {
                Host.s_PendingDestroy.Add(obj);
            }
        }

        public static void DestroyImmediate(Object obj)
        {
            Lifecycle.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // A target that has a parent, or that is an asset, is ignored without a message here;
            // Unity logs a warning when DontDestroyOnLoad is given a non-root GameObject.
            if (go != null && go.transform.parent == null && !go._IsAsset)
            {
                go._Scene = SceneManagement.SceneManager.DontDestroyScene;
            }
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static Object FindObjectOfType(Type type)
        {
            foreach (var o in Found(type))
            {
                return o;
            }
            return null;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var list = new List<T>();
            foreach (var o in Found(typeof(T)))
            {
                list.Add((T)o);
            }
            return list.ToArray();
        }

        // Live scene objects on active GameObjects, in creation order.
        static IEnumerable<Object> Found(Type type)
        {
            foreach (var go in Host.AllLiveObjects)
            {
                if (!go.activeInHierarchy)
                {
                    continue;
                }
                if (type == typeof(GameObject))
                {
                    yield return go;
                    continue;
                }
                foreach (var c in go._Components.ToArray())
                {
                    if (type.IsInstanceOfType(c) && !c._Destroying)
                    {
                        yield return c;
                    }
                }
            }
        }
    }
}
