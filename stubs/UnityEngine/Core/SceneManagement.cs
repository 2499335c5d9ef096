// Stand-in for UnityEngine (Unity engine): UnityEngine.SceneManagement. A scene is built by the
// builder the host registered under its name (SceneManager.RegisterScene); names match regardless of case, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        public int m_Handle;
        public string m_Name;
        public int m_BuildIndex;
        public bool m_Loaded;
        public readonly List<GameObject> m_Roots = new List<GameObject>();
    }

    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }

        public int handle { get { return m_Data?.m_Handle ?? 0; } }
        public string name { get { return m_Data?.m_Name; } }

        List<GameObject> LiveRoots()
        {
            var list = new List<GameObject>();
            if (m_Data != null)
                foreach (var go in m_Data.m_Roots)
                    if (!go.m_Destroyed) list.Add(go);
            return list;
        }

        public GameObject[] GetRootGameObjects() { return LiveRoots().ToArray(); }

        public bool Equals(Scene other) { return ReferenceEquals(m_Data, other.m_Data); }
        public override bool Equals(object other) { return other is Scene s && Equals(s); }
        public override int GetHashCode() { return handle; }
        public static bool operator ==(Scene a, Scene b) { return a.Equals(b); }
        public static bool operator !=(Scene a, Scene b) { return !a.Equals(b); }
        public override string ToString() { return name ?? "(invalid scene)"; }
    }

    public class SceneManager
    {
        sealed class PendingOp
        {
            public bool Unload;
            public string Name;
            public SceneData Target;
            public LoadSceneMode Mode;
            public AsyncOperation Op;
        }

        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
        static readonly List<string> s_BuildOrder = new List<string>();
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<PendingOp> s_Pending = new List<PendingOp>();
        static SceneData s_Active, s_DontDestroy, s_Building;
        static int s_NextHandle;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        // Host side: name → builder creating the scene's GameObjects. Build index = registration order.
        public static void RegisterScene(string name, Action build)
        {
            if (!s_Builders.ContainsKey(name)) s_BuildOrder.Add(name);
            s_Builders[name] = build;
        }

        public static int sceneCount { get { return s_Loaded.Count; } }

        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= s_Loaded.Count) throw new ArgumentException("Invalid scene index " + index);
            return new Scene(s_Loaded[index]);
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (var s in s_Loaded)
                if (s.m_Name == name) return new Scene(s);
            return default(Scene);
        }

        // Outside a frame the load happens at once; inside a frame, at the start of the next one.
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (EngineHost.InFrame) s_Pending.Add(new PendingOp { Name = sceneName, Mode = mode, Op = new AsyncOperation() });
            else DoLoad(sceneName, mode);
        }

        // Done at the start of the next frame.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            s_Pending.Add(new PendingOp { Name = sceneName, Mode = mode, Op = op });
            return op;
        }

        /// <summary>
        /// The last loaded scene can be unloaded in this stub, which leaves no scene loaded until
        /// ActiveData next creates an "Untitled" one, while Unity refuses to unload the last loaded
        /// scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName) { return Unload(GetSceneByName(sceneName).m_Data, sceneName); }

        static AsyncOperation Unload(SceneData data, string label)
        {
            if (data == null || !s_Loaded.Contains(data))
            {
                Debug.LogError("Scene to unload is invalid: " + label);
                return null;
            }
            var op = new AsyncOperation();
            s_Pending.Add(new PendingOp { Unload = true, Target = data, Op = op });
            return op;
        }

        // ---- engine side ----
        static SceneData NewScene(string name, int buildIndex)
        {
            return new SceneData { m_Handle = ++s_NextHandle, m_Name = name, m_BuildIndex = buildIndex };
        }

        static SceneData ActiveData()
        {
            if (s_Active == null)
            {
                s_Active = NewScene("Untitled", -1);
                s_Active.m_Loaded = true;
                s_Loaded.Add(s_Active);
            }
            return s_Active;
        }

        internal static SceneData SceneForNewObject() { return s_Building ?? ActiveData(); }

        static void MoveRoot(GameObject go, SceneData to)
        {
            var from = go.m_Scene;
            if (from == to) return;
            from?.m_Roots.Remove(go);
            go.m_Scene = to;
            to.m_Roots.Add(go);
        }

        internal static void MoveToDontDestroy(GameObject root)
        {
            if (s_DontDestroy == null)
            {
                s_DontDestroy = NewScene("DontDestroyOnLoad", -1);
                s_DontDestroy.m_Loaded = true;
            }
            MoveRoot(root, s_DontDestroy);
        }

        // Called by the frame loop at the start of each frame.
        internal static void ProcessPending()
        {
            if (s_Pending.Count == 0) return;
            var ops = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (var p in ops)
            {
                if (p.Unload)
                {
                    UnloadNow(p.Target);
                    p.Op.SetDone();
                }
                else if (!p.Op.allowSceneActivation)
                {
                    p.Op.progress = 0.9f;
                    s_Pending.Add(p);   // held until activation is allowed
                }
                else
                {
                    DoLoad(p.Name, p.Mode);
                    p.Op.SetDone();
                }
            }
        }

        static void DestroyRoots(SceneData s)
        {
            foreach (var go in s.m_Roots.ToArray())
                if (!go.m_Destroyed && !go.m_Dying) EngineHost.DestroyGameObject(go);
            s.m_Roots.Clear();
        }

        static void UnloadNow(SceneData s)
        {
            if (!s_Loaded.Contains(s)) return;
            DestroyRoots(s);
            s.m_Loaded = false;
            s_Loaded.Remove(s);
            if (s_Active == s)
            {
                s_Active = s_Loaded.Count > 0 ? s_Loaded[0] : null;
                if (s_Active != null) activeSceneChanged?.Invoke(new Scene(s), new Scene(s_Active));
            }
            try { sceneUnloaded?.Invoke(new Scene(s)); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static void DoLoad(string name, LoadSceneMode mode)
        {
            Action build = null;
            // In this stub the load goes on after this error: in Single mode every loaded scene is
            // unloaded, an empty scene with a null name and build index -1 is added and made
            // active, and sceneLoaded still fires, while Unity loads nothing.
            if (name == null || !s_Builders.TryGetValue(name, out build))
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
            else name = s_BuildOrder.Find(n => s_Builders.Comparer.Equals(n, name));
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in s_Loaded.ToArray()) UnloadNow(s);
                Time.s_LevelLoadTime = Time.s_Time;
            }
            var data = NewScene(name, name != null ? s_BuildOrder.IndexOf(name) : -1);
            s_Loaded.Add(data);
            var old = s_Active;
            if (mode == LoadSceneMode.Single || s_Active == null) s_Active = data;

            var prevBuilding = s_Building;
            s_Building = data;
            EngineHost.BeginDefer();
            try { build?.Invoke(); }
            catch (Exception e) { Debug.LogException(e); }
            finally
            {
                s_Building = prevBuilding;
                data.m_Loaded = true;
                EngineHost.EndDefer();
            }
            if (old != s_Active) activeSceneChanged?.Invoke(new Scene(old), new Scene(s_Active));
            try { sceneLoaded?.Invoke(new Scene(data), mode); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static void ResetAll()
        {
            s_Builders.Clear();
            s_BuildOrder.Clear();
            s_Loaded.Clear();
            s_Pending.Clear();
            s_Active = s_DontDestroy = s_Building = null;
        }
    }
}
