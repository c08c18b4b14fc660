// Part of the plain Unity engine stand-in: Component, Behaviour and MonoBehaviour.
using System;
using System.Collections;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _GameObject;

        public GameObject gameObject
        {
            get { return _GameObject; }
        }

        public Transform transform
        {
            get { return _GameObject.transform; }
        }

        public bool CompareTag(string tag)
        {
            return _GameObject.tag == tag;
        }

        public T GetComponent<T>()
        {
            return _GameObject.GetComponent<T>();
        }

        public T[] GetComponents<T>()
        {
            return _GameObject.GetComponents<T>();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            return _GameObject.GetComponentInChildren<T>(includeInactive);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return _GameObject.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            return _GameObject.GetComponentInParent<T>(includeInactive);
        }
    }

    public class Behaviour : Component
    {
        internal bool _Enabled = true;

        public bool enabled
        {
            get { return _Enabled; }
            set
            {
                if (_Enabled != value)
                {
                    _Enabled = value;
                    Lifecycle.EnabledChanged(this);
                }
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _Enabled && _GameObject.activeInHierarchy; }
        }
    }

    public class MonoBehaviour : Behaviour
    {
        // Lifecycle state: Awake sent, OnEnable sent (and no OnDisable since), Start sent.
        internal bool _Awoken;
        internal bool _EnableSent;
        internal bool _Started;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            // An inactive or asset object gives null here and nothing is logged, whereas Unity
            // also logs an error that the coroutine couldn't be started.
            if (_Destroyed || !_GameObject.activeInHierarchy || _GameObject._IsAsset)
            {
                return null;
            }
            return Coroutine.Start(this, routine);
        }

        public void StopAllCoroutines()
        {
            Coroutine.StopAll(this);
        }
    }
}
