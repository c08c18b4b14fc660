// Part of the plain Unity engine stand-in: Instantiate's copy of GameObject trees and their serialized fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        static readonly Assembly s_Engine = typeof(Object).Assembly;

        internal static object NewInstance(Type type)
        {
            if (type.IsValueType || type.GetConstructor(Declared, null, Type.EmptyTypes, null) != null)
            {
                return Activator.CreateInstance(type, true);
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        internal static Object Clone(Object original, Transform parent, bool withParent)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var go = original as GameObject ?? (original as Component)?.gameObject;
            if (go == null)
            {
                var copy = (Object)NewInstance(original.GetType());
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var root = Shell(go, map);
            root.name = go.name + "(Clone)";
            var src = go.transform;
            var t = root.transform;
            if (withParent && parent != null)
            {
                t._Parent = parent;
                parent._Children.Add(t);
            }
            else
            {
                t._LocalPosition = src.position;
                t._LocalRotation = src.rotation;
            }
            foreach (var pair in map)
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, map, 0);
                    if (c is Behaviour b)
                    {
                        ((Behaviour)pair.Value)._Enabled = b._Enabled;
                    }
                }
            }
            if (!root._IsAsset && !root._Deferred)
            {
                Lifecycle.ActivateTree(root);
            }
            return (Object)map[original];
        }

        // Creates the clone's GameObjects and components (no messages yet) and maps source to clone.
        static GameObject Shell(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name);
            go.tag = src.tag;
            go.layer = src.layer;
            go._ActiveSelf = src._ActiveSelf;
            if (src.transform is RectTransform)
            {
                Transform.MakeRect(go);
            }
            go.transform.CopyFrom(src.transform);
            map[src] = go;
            map[src.transform] = go.transform;
            foreach (var c in src._Components)
            {
                if (!(c is Transform) && !c._Destroyed)
                {
                    map[c] = go.AddComponentInternal(c.GetType());
                }
            }
            foreach (var child in src.transform._Children)
            {
                var clone = Shell(child.gameObject, map).transform;
                clone._Parent = go.transform;
                go.transform._Children.Add(clone);
            }
            return go;
        }

        // Copies the fields Unity would serialize, from the most derived class down to the engine's base classes.
        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            for (var t = dst.GetType(); t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component)
                && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var f in t.GetFields(Declared))
                {
                    if (IsSerialized(f))
                    {
                        f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
                    }
                }
            }
        }

        // Public or [SerializeField] fields of a serializable type; the engine's own classes keep all such fields.
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
            {
                return false;
            }
            if (f.DeclaringType.Assembly != s_Engine && !f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
            {
                return false;
            }
            return IsSerializable(f.FieldType);
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
            {
                return true;
            }
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                // A list of lists or of arrays passes this check, unlike Unity, which does not
                // serialize nested collections.
                return IsSerializable(t.GetGenericArguments()[0]);
            }
            if (t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t) || t.Assembly == typeof(object).Assembly)
            {
                return false;
            }
            return t.Assembly == s_Engine || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            // A null field of a plain serializable class stays null in the clone, whereas Unity's
            // serializer fills such a field with a fresh instance.
            if (v == null)
            {
                return null;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out var mapped) ? mapped : o;
            }
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum || v is string || type.IsValueType && type.Assembly == s_Engine)
            {
                return v;
            }
            if (depth > 10)
            {
                return null;
            }
            if (v is Array a)
            {
                var copy = Array.CreateInstance(type.GetElementType(), a.Length);
                for (var i = 0; i < a.Length; i++)
                {
                    copy.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                }
                return copy;
            }
            if (v is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var e in list)
                {
                    copy.Add(CopyValue(e, map, depth + 1));
                }
                return copy;
            }
            var result = NewInstance(type);
            CopyFields(v, result, map, depth + 1);
            return result;
        }
    }
}
