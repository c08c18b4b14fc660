// Part of the plain Unity engine stand-in: UnityEngine.SceneManagement (scenes built by the host's builders).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive,
    }

    internal sealed class SceneData
    {
        internal string Name;
        internal bool IsLoaded = true;
    }

    public struct Scene
    {
        readonly SceneData _Data;

        internal Scene(SceneData data)
        {
            _Data = data;
        }

        public string name
        {
            get { return _Data?.Name; }
        }

        public bool isLoaded
        {
            get { return _Data != null && _Data.IsLoaded; }
        }

        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            foreach (var go in Host.AllLiveObjects)
            {
                if (go.transform._Parent is null && go._Scene == _Data && _Data != null)
                {
                    list.Add(go);
                }
            }
            return list.ToArray();
        }
    }

    public static class SceneManager
    {
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<(int Index, LoadSceneMode Mode, string Unload, AsyncOperation Op)> s_Pending = new List<(int, LoadSceneMode, string, AsyncOperation)>();
        static SceneData s_Active;
        static SceneData s_Building;
        static SceneData s_DontDestroy;

        internal static SceneData DontDestroyScene
        {
            get { return s_DontDestroy ?? (s_DontDestroy = new SceneData { Name = "DontDestroyOnLoad" }); }
        }

        // Objects made while a builder runs join its scene; otherwise the active one (an untitled scene if none).
        internal static SceneData SceneForNewObjects
        {
            get
            {
                if (s_Building != null)
                {
                    return s_Building;
                }
                if (s_Active == null)
                {
                    s_Active = new SceneData { Name = "" };
                    s_Loaded.Add(s_Active);
                }
                return s_Active;
            }
        }

        public static int sceneCount
        {
            get { return s_Loaded.Count; }
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (var s in s_Loaded)
            {
                if (s.Name == name)
                {
                    return new Scene(s);
                }
            }
            return default(Scene);
        }

        // Inside a frame the load happens at the end of it; outside a frame (the host) at once.
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
        {
            Check(sceneBuildIndex);
            if (Host.s_InStep)
            {
                s_Pending.Add((sceneBuildIndex, mode, null, null));
            }
            else
            {
                Load(sceneBuildIndex, mode);
            }
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            LoadScene(IndexOf(sceneName), mode);
        }

        // Completes at the end of the current frame (or of the next one, when called outside a frame).
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var index = IndexOf(sceneName);
            Check(index);
            var op = new AsyncOperation();
            s_Pending.Add((index, mode, null, op));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            // Unity declines to unload the last loaded scene, but this stub queues the unload even
            // when that scene is the only one, after which sceneCount can reach zero.
            if (!GetSceneByName(sceneName).isLoaded)
            {
                return null;
            }
            var op = new AsyncOperation();
            s_Pending.Add((-1, LoadSceneMode.Additive, sceneName, op));
            return op;
        }

        internal static void RunPending()
        {
            var list = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (var p in list)
            {
                if (p.Unload != null)
                {
                    var s = GetSceneByName(p.Unload);
                    if (s.isLoaded)
                    {
                        Unload(s_Loaded.Find(x => x.Name == p.Unload));
                    }
                }
                else
                {
                    Load(p.Index, p.Mode);
                }
                if (p.Op != null)
                {
                    p.Op._Done = true;
                }
            }
        }

        static void Load(int index, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in s_Loaded.ToArray())
                {
                    Unload(s);
                }
            }
            var data = new SceneData { Name = Host.s_Scenes[index].Name };
            s_Loaded.Add(data);
            if (mode == LoadSceneMode.Single || s_Active == null)
            {
                s_Active = data;
            }
            var build = Host.s_Scenes[index].Build;
            Host.RunBuilder(() =>
            {
                var outer = s_Building;
                s_Building = data;
                try
                {
                    build();
                }
                finally
                {
                    s_Building = outer;
                }
            });
        }

        static void Unload(SceneData data)
        {
            foreach (var go in Host.AllLiveObjects)
            {
                if (go.transform._Parent is null && go._Scene == data)
                {
                    Lifecycle.DestroyNow(go);
                }
            }
            data.IsLoaded = false;
            s_Loaded.Remove(data);
            if (s_Active == data)
            {
                s_Active = s_Loaded.Count > 0 ? s_Loaded[0] : null;
            }
        }

        static int IndexOf(string name)
        {
            return Host.s_Scenes.FindIndex(s => s.Name == name);
        }

        static void Check(int index)
        {
            if (index < 0 || index >= Host.s_Scenes.Count)
            {
                // An index outside the build list throws here; Unity logs an error and loads
                // nothing instead.
                throw new ArgumentException("Scene is not in the build list: " + index);
            }
        }

        internal static void Clear()
        {
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Active = null;
            s_Building = null;
            s_DontDestroy = null;
        }
    }
}
