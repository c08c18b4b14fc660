// Part of the plain Unity engine stand-in: Resources (registered prefabs, text and JSON assets), ScriptableObject, TextAsset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)Cloner.NewInstance(typeof(T));
        }
    }

    public class TextAsset : Object
    {
        readonly string _Text;

        public TextAsset(string text)
        {
            _Text = text;
        }

        public string text
        {
            get { return _Text; }
        }
    }

    public static class Resources
    {
        static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();

        // A registered prefab, else a text file as a TextAsset, else a ScriptableObject read from JSON; null if none.
        public static T Load<T>(string path) where T : Object
        {
            if (Host.s_Prefabs.TryGetValue(path, out var prefab))
            {
                if (typeof(T).IsAssignableFrom(typeof(GameObject)))
                {
                    return (T)(Object)prefab;
                }
                if (typeof(Component).IsAssignableFrom(typeof(T)))
                {
                    return (T)(Object)prefab.GetComponent(typeof(T));
                }
            }
            var key = (path, typeof(T));
            if (s_Cache.TryGetValue(key, out var cached))
            {
                return (T)cached;
            }
            var asset = Read(path, typeof(T));
            if (asset != null)
            {
                s_Cache[key] = asset;
            }
            return (T)asset;
        }

        static Object Read(string path, Type type)
        {
            if (Host.ResourcesFolder == null)
            {
                return null;
            }
            var file = Path.Combine(Host.ResourcesFolder, path);
            var name = Path.GetFileName(path);
            if (type.IsAssignableFrom(typeof(TextAsset)))
            {
                // Only these four extensions are tried; Unity also imports .html, .htm, .xml,
                // .yaml and .fnt files as TextAssets.
                foreach (var ext in new[] { ".txt", ".json", ".csv", ".bytes" })
                {
                    if (File.Exists(file + ext))
                    {
                        return new TextAsset(File.ReadAllText(file + ext)) { name = name };
                    }
                }
            }
            // Unity loads a ScriptableObject from its imported asset file; this stub builds one
            // only from a .json file at the same path and fills its serialized fields from it, so
            // a type without such a file loads as null.
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && File.Exists(file + ".json"))
            {
                var asset = (Object)Cloner.NewInstance(type);
                using (var doc = JsonDocument.Parse(File.ReadAllText(file + ".json")))
                {
                    Json.Fill(asset, doc.RootElement);
                }
                asset.name = name;
                return asset;
            }
            return null;
        }

        internal static void Clear()
        {
            s_Cache.Clear();
        }
    }

    // Fills serialized fields from JSON the way JsonUtility reads them (UnityEngine.Object references are left as they are).
    internal static class Json
    {
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        internal static void Fill(object target, JsonElement json)
        {
            if (json.ValueKind != JsonValueKind.Object)
            {
                return;
            }
            for (var t = target.GetType(); t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (var f in t.GetFields(Declared))
                {
                    if (Cloner.IsSerialized(f) && json.TryGetProperty(f.Name, out var v))
                    {
                        f.SetValue(target, Read(v, f.FieldType, f.GetValue(target)));
                    }
                }
            }
        }

        static object Read(JsonElement v, Type type, object existing)
        {
            if (typeof(Object).IsAssignableFrom(type))
            {
                return existing;
            }
            if (v.ValueKind == JsonValueKind.Null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(string))
            {
                return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
            }
            if (type == typeof(bool))
            {
                return v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.Number && v.GetDouble() != 0;
            }
            if (type.IsEnum)
            {
                return v.ValueKind == JsonValueKind.String ? Enum.Parse(type, v.GetString(), true) : Enum.ToObject(type, v.GetInt64());
            }
            if (type.IsPrimitive)
            {
                return Convert.ChangeType(v.GetDouble(), type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray)
            {
                var array = Array.CreateInstance(type.GetElementType(), v.GetArrayLength());
                var i = 0;
                foreach (var e in v.EnumerateArray())
                {
                    array.SetValue(Read(e, type.GetElementType(), null), i++);
                }
                return array;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)Activator.CreateInstance(type);
                foreach (var e in v.EnumerateArray())
                {
                    list.Add(Read(e, type.GetGenericArguments()[0], null));
                }
                return list;
            }
            var obj = existing ?? Cloner.NewInstance(type);
            Fill(obj, v);
            return obj;
        }
    }
}
