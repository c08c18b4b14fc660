// Part of the plain Unity engine stand-in: the host's handle on the engine (build list, prefabs, frames, reset).
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> s_PendingDestroy = new List<Object>();
        internal static readonly List<(string Name, Action Build)> s_Scenes = new List<(string, Action)>();
        internal static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        internal static int s_StepIndex;
        internal static bool s_InStep;
        static int s_PrefabDepth;
        static List<GameObject> s_Deferred;

        // Every exception a script message or coroutine threw (Unity logs it and goes on).
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static string ResourcesFolder { get; set; }

        public static string PersistentDataPath { get; set; } = "";

        public static SystemLanguage SystemLanguage { get; set; } = SystemLanguage.English;

        internal static IEnumerable<GameObject> AllLiveObjects
        {
            get
            {
                var n = s_Objects.Count;
                for (var i = 0; i < n; i++)
                {
                    var go = s_Objects[i];
                    if (!go._Destroying)
                    {
                        yield return go;
                    }
                }
            }
        }

        public static void RegisterScene(string name, Action build)
        {
            s_Scenes.Add((name, build));
        }

        public static GameObject BuildPrefab(string resourcesPath, Func<GameObject> build)
        {
            s_PrefabDepth++;
            GameObject go;
            try
            {
                go = build();
            }
            finally
            {
                s_PrefabDepth--;
            }
            s_Prefabs[resourcesPath] = go;
            return go;
        }

        internal static void Register(GameObject go)
        {
            if (s_PrefabDepth > 0)
            {
                go._IsAsset = true;
                return;
            }
            go._Scene = SceneManager.SceneForNewObjects;
            s_Objects.Add(go);
            if (s_Deferred != null)
            {
                go._Deferred = true;
                s_Deferred.Add(go);
            }
        }

        // Runs a scene builder; Awake/OnEnable of what it created follow in creation order.
        internal static void RunBuilder(Action build)
        {
            var outer = s_Deferred;
            var created = new List<GameObject>();
            s_Deferred = created;
            try
            {
                build();
            }
            catch (Exception ex)
            {
                ReportException(ex);
            }
            finally
            {
                s_Deferred = outer;
            }
            foreach (var go in created)
            {
                go._Deferred = outer != null;
            }
            if (outer != null)
            {
                outer.AddRange(created);
                return;
            }
            foreach (var go in created)
            {
                Lifecycle.ActivateOwn(go);
            }
        }

        public static void SetMouse(bool button0Down, Vector3 position)
        {
            Input.s_NextDown = button0Down;
            Input.s_NextPosition = position;
        }

        public static void Pause(bool paused)
        {
            foreach (var mb in s_Behaviours.ToArray())
            {
                if (mb._EnableSent && !mb._Destroying)
                {
                    Lifecycle.Send(mb, "OnApplicationPause", paused);
                }
            }
        }

        public static void Step(float deltaTime)
        {
            s_InStep = true;
            s_StepIndex++;
            try
            {
                Time.Advance(deltaTime);
                Input.Latch();

                for (var i = 0; i < s_Behaviours.Count; i++)
                {
                    var mb = s_Behaviours[i];
                    if (!mb._Started && mb._EnableSent && !mb._Destroying)
                    {
                        mb._Started = true;
                        Lifecycle.Send(mb, "Start");
                    }
                }

                // Physics and WaitForFixedUpdate coroutines advance exactly once per step whatever
                // the delta, and no FixedUpdate message is sent, unlike Unity, which calls
                // FixedUpdate zero or more times per frame on its fixed timestep.
                Physics2D.Step();
                Coroutine.RunFixed();

                SendToStarted("Update");
                Coroutine.RunUpdate();
                Animator.StepAll(Time.deltaTime);
                SendToStarted("LateUpdate");
                Coroutine.RunEndOfFrame();

                FlushDestroy();
                SceneManager.RunPending();
                FlushDestroy();
            }
            finally
            {
                Time.frameCount++;
                s_Objects.RemoveAll(go => go._Destroyed);
                s_Behaviours.RemoveAll(mb => mb._Destroyed);
                s_InStep = false;
            }
        }

        static void SendToStarted(string message)
        {
            var n = s_Behaviours.Count;
            for (var i = 0; i < n; i++)
            {
                var mb = s_Behaviours[i];
                if (mb._Started && mb._EnableSent && !mb._Destroying)
                {
                    Lifecycle.Send(mb, message);
                }
            }
        }

        static void FlushDestroy()
        {
            while (s_PendingDestroy.Count > 0)
            {
                var list = s_PendingDestroy.ToArray();
                s_PendingDestroy.Clear();
                foreach (var o in list)
                {
                    Lifecycle.DestroyNow(o);
                }
            }
        }

        internal static void ReportException(Exception ex)
        {
            Exceptions.Add(ex);
            Debug.LogException(ex);
        }

        public static void Reset()
        {
            // Objects made by OnDestroy handlers (UniRx's dispatcher, say) are torn down in the next pass.
            for (var pass = 0; pass < 10 && s_Objects.Exists(go => !go._Destroying); pass++)
            {
                foreach (var go in s_Objects.ToArray())
                {
                    if (go.transform._Parent is null)
                    {
                        Lifecycle.DestroyNow(go);
                    }
                }
            }
            foreach (var go in s_Prefabs.Values)
            {
                Lifecycle.DestroyNow(go);
            }
            Physics2D.ResetState();
            EventSystems.EventSystem.ResetState();
            Random.ResetState();
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_PendingDestroy.Clear();
            s_Scenes.Clear();
            s_Prefabs.Clear();
            s_StepIndex = 0;
            s_InStep = false;
            s_PrefabDepth = 0;
            s_Deferred = null;
            Coroutine.s_All.Clear();
            SceneManager.Clear();
            Resources.Clear();
            Time.Clear();
            Input.Clear();
            Debug.unityLogger.logEnabled = true;
            Exceptions.Clear();
            ResourcesFolder = null;
            PersistentDataPath = "";
            SystemLanguage = SystemLanguage.English;
        }
    }
}
