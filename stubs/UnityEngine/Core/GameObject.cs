// Part of the plain Unity engine stand-in: UnityEngine.GameObject.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _Components = new List<Component>();
        internal bool _ActiveSelf = true;
        internal bool _IsAsset;
        internal bool _Deferred;
        internal SceneData _Scene;

        /// <summary>
        /// Any string may be assigned as a tag in this stub, unlike Unity, where setting a tag that
        /// is not defined throws.
        /// </summary>
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            Host.Register(this);
            AddComponentInternal(typeof(Transform));
        }

        public Transform transform
        {
            get { return (Transform)_Components[0]; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Scene scene
        {
            get { return new Scene(transform.root.gameObject._Scene); }
        }

        public bool activeSelf
        {
            get { return _ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                for (var t = transform; t is not null; t = t._Parent)
                {
                    if (!t.gameObject._ActiveSelf)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_ActiveSelf == value)
            {
                return;
            }
            var was = activeInHierarchy;
            _ActiveSelf = value;
            var now = activeInHierarchy;
            if (!was && now)
            {
                Lifecycle.ActivateTree(this);
            }
            else if (was && !now)
            {
                Lifecycle.DeactivateTree(this);
            }
        }

        public bool CompareTag(string tag)
        {
            return this.tag == tag;
        }

        /// <summary>
        /// A tag that is not defined gives null in this stub, unlike Unity, which throws for it.
        /// </summary>
        public static GameObject FindWithTag(string tag)
        {
            foreach (var go in Host.AllLiveObjects)
            {
                if (go.tag == tag && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                return transform is RectTransform r ? r : Transform.MakeRect(this);
            }
            if (Attribute.IsDefined(type, typeof(DisallowMultipleComponent), true) && GetComponent(type) != null)
            {
                return null;
            }
            var c = AddComponentInternal(type);
            Lifecycle.AwakeIfActive(c);
            return c;
        }

        internal Component AddComponentInternal(Type type)
        {
            var c = type == typeof(Transform) ? new Transform() : (Component)Cloner.NewInstance(type);
            c._GameObject = this;
            _Components.Add(c);
            if (c is MonoBehaviour mb && !_IsAsset)
            {
                Host.s_Behaviours.Add(mb);
            }
            return c;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            foreach (var c in _Components)
            {
                if (type.IsInstanceOfType(c) && !c._Destroyed)
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            Collect(type: typeof(T), list: list, recurse: false, includeInactive: true);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            Collect(type, list, true, includeInactive);
            return list.Count > 0 ? list[0] : null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(typeof(T), list, true, includeInactive);
            return list.ToArray();
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            return (T)(object)GetComponentInParent(typeof(T), includeInactive);
        }

        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            for (var t = transform; t is not null; t = t._Parent)
            {
                if (!includeInactive && !t.gameObject.activeInHierarchy)
                {
                    continue;
                }
                var c = t.gameObject.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        // Depth-first, self first; without includeInactive only GameObjects active in the hierarchy count.
        void Collect<T>(Type type, List<T> list, bool recurse, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (var c in _Components)
            {
                if (type.IsInstanceOfType(c) && !c._Destroyed)
                {
                    list.Add((T)(object)c);
                }
            }
            if (recurse)
            {
                foreach (var child in transform._Children)
                {
                    child.gameObject.Collect(type, list, true, includeInactive);
                }
            }
        }

        // Calls the named message on each enabled MonoBehaviour of this object (arg null = no argument).
        internal void SendMessageToComponents(string method, object arg)
        {
            foreach (var c in _Components.ToArray())
            {
                if (c is MonoBehaviour mb && mb._Enabled && mb._Awoken && !mb._Destroyed)
                {
                    Lifecycle.Send(mb, method, arg);
                }
            }
        }
    }
}
