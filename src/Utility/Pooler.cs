using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

namespace UnityGame.Utility
{
    /// <summary>
    /// Hands out objects of one prefab, reusing those whose finish stream has fired. A finished
    /// object is deactivated until it is handed out again.
    /// </summary>
    /// <typeparam name="T">The pooled component on the prefab</typeparam>
    /// <typeparam name="TInfo">What the object is placed from on each use</typeparam>
    public abstract class Pooler<T, TInfo> : MonoBehaviour where T : Component, IPoolObject<TInfo>
    {
        /// <summary>
        /// Finished objects waiting to be reused, oldest first.
        /// </summary>
        private readonly List<T> _Finished = new List<T>();

        /// <summary>
        /// The prefab that new objects are cloned from.
        /// </summary>
        protected abstract GameObject GetPrefab();

        /// <summary>
        /// Hands out a finished object, or a new clone of the prefab under this pooler, and
        /// activates it with the info that <paramref name="getInfo"/> returns for it.
        /// </summary>
        /// <param name="getInfo">Prepares the object (parent, position...) and returns its info</param>
        /// <returns>The object handed out</returns>
        public T Activate(Func<T, TInfo> getInfo)
        {
            // Objects destroyed with their parent (e.g. on a scene change) are dropped.
            _Finished.RemoveAll(x => x == null);

            T obj;
            if (_Finished.Count > 0)
            {
                obj = _Finished[0];
                _Finished.RemoveAt(0);
                obj.gameObject.SetActive(true);
            }
            else
            {
                obj = Instantiate(GetPrefab(), transform).GetComponent<T>();
                // A finish may be reported more than once (e.g. on reset); only the first one
                // after each use returns the object to the pool.
                ((IPoolObject<TInfo>)obj)
                    .OnFinishStream()
                    .Where(_ => obj != null && !_Finished.Contains(obj))
                    .Subscribe(_ =>
                    {
                        obj.gameObject.SetActive(false);
                        _Finished.Add(obj);
                    });
            }

            ((IPoolObject<TInfo>)obj).Activate(getInfo(obj));
            return obj;
        }
    }
}
