// Part of the plain Unity engine stand-in: script messages found by name, activation and destruction.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();

        // The most derived declaration of the named method with argc parameters, any access.
        static MethodInfo Find(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (s_Methods.TryGetValue(key, out var found))
            {
                return found;
            }
            for (var t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(Declared))
                {
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == argc)
                    {
                        found = m;
                        break;
                    }
                }
            }
            s_Methods[key] = found;
            return found;
        }

        internal static void Send(MonoBehaviour mb, string name, object arg = null)
        {
            var m = arg == null ? Find(mb.GetType(), name, 0) : Find(mb.GetType(), name, 1) ?? Find(mb.GetType(), name, 0);
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, arg != null && m.GetParameters().Length == 1 ? new[] { arg } : null, null);
            }
            catch (Exception ex)
            {
                Host.ReportException(ex);
            }
        }

        static bool Live(GameObject go)
        {
            return !go._IsAsset && !go._Deferred && !go._Destroying;
        }

        // Awake (once) and OnEnable for the scripts of go, if it is active in the hierarchy.
        internal static void ActivateOwn(GameObject go)
        {
            if (!Live(go) || !go.activeInHierarchy)
            {
                return;
            }
            foreach (var c in go._Components.ToArray())
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                if (c is MonoBehaviour mb && !mb._Destroying)
                {
                    if (!mb._Awoken)
                    {
                        mb._Awoken = true;
                        Send(mb, "Awake");
                    }
                    if (mb._Enabled && !mb._EnableSent && !mb._Destroying && go.activeInHierarchy)
                    {
                        mb._EnableSent = true;
                        Send(mb, "OnEnable");
                    }
                }
            }
        }

        internal static void ActivateTree(GameObject go)
        {
            ActivateOwn(go);
            foreach (var child in go.transform._Children.ToArray())
            {
                if (child.gameObject._ActiveSelf && go.activeInHierarchy)
                {
                    ActivateTree(child.gameObject);
                }
            }
        }

        // OnDisable for the enabled scripts of go and its active children; their coroutines stop.
        internal static void DeactivateTree(GameObject go)
        {
            foreach (var c in go._Components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Coroutine.StopAll(mb);
                    if (mb._EnableSent)
                    {
                        mb._EnableSent = false;
                        Send(mb, "OnDisable");
                    }
                }
            }
            foreach (var child in go.transform._Children.ToArray())
            {
                if (child.gameObject._ActiveSelf)
                {
                    DeactivateTree(child.gameObject);
                }
            }
        }

        internal static void AwakeIfActive(Component c)
        {
            if (c is MonoBehaviour)
            {
                ActivateOwn(c.gameObject);
            }
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || !mb._Awoken || mb._Destroying || !Live(mb.gameObject) || !mb.gameObject.activeInHierarchy)
            {
                return;
            }
            if (mb._Enabled && !mb._EnableSent)
            {
                mb._EnableSent = true;
                Send(mb, "OnEnable");
            }
            else if (!mb._Enabled && mb._EnableSent)
            {
                mb._EnableSent = false;
                Send(mb, "OnDisable");
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj._Destroying || obj._Destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform)
            {
                // Destroying a Transform is silently ignored in this stub. Unity also refuses to
                // destroy it, but it logs an error first.
                return;
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
            }
            else
            {
                obj._Destroying = true;
                obj._Destroyed = true;
            }
        }

        static void DestroyGameObject(GameObject go)
        {
            var wasActive = Live(go) && go.activeInHierarchy;
            Mark(go, true);
            if (wasActive)
            {
                DeactivateTree(go);
            }
            SendDestroy(go);
            var t = go.transform;
            if (t._Parent is not null)
            {
                t._Parent._Children.Remove(t);
            }
            Mark(go, false);
        }

        static void Mark(GameObject go, bool destroying)
        {
            go._Destroying = true;
            go._Destroyed |= !destroying;
            foreach (var c in go._Components)
            {
                c._Destroying = true;
                c._Destroyed |= !destroying;
            }
            foreach (var child in go.transform._Children)
            {
                Mark(child.gameObject, destroying);
            }
        }

        static void SendDestroy(GameObject go)
        {
            foreach (var c in go._Components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    Coroutine.StopAll(mb);
                    if (mb._Awoken)
                    {
                        Send(mb, "OnDestroy");
                    }
                }
            }
            foreach (var child in go.transform._Children.ToArray())
            {
                SendDestroy(child.gameObject);
            }
        }

        static void DestroyComponent(Component c)
        {
            c._Destroying = true;
            if (c is MonoBehaviour mb)
            {
                Coroutine.StopAll(mb);
                if (mb._EnableSent)
                {
                    mb._EnableSent = false;
                    Send(mb, "OnDisable");
                }
                if (mb._Awoken)
                {
                    Send(mb, "OnDestroy");
                }
            }
            c.gameObject._Components.Remove(c);
            c._Destroyed = true;
        }
    }
}
