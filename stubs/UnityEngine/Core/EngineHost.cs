// Stand-in for UnityEngine (Unity engine): the frame loop that Unity's player runs, driven by
// the host program or tests. Lifecycle messages, coroutines, deferred Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineHost
    {
        // Subscribers stay across Reset(); other parts subscribe from module initializers.
        public static event Action<float> FixedStepped;   // after FixedUpdate messages, each fixed step
        public static event Action<float> Updated;        // after Update and coroutines, with Time.deltaTime
        public static event Action FrameEnded;            // very end of the frame, after destroys
        public static event Action ResetDone;             // after Reset() has cleared everything

        const int PhaseIdle = 0, PhaseStart = 1, PhaseFixed = 2, PhaseFixedResume = 3, PhaseUpdate = 4,
                  PhaseLate = 5, PhaseEndOfFrame = 6, PhaseEnding = 7;
        internal const int WaitNone = 0, WaitFrame = 1, WaitTime = 2, WaitOp = 3, WaitFixed = 4,
                           WaitEndOfFrame = 5, WaitCoroutine = 6;

        struct PendingDestroy
        {
            public Object Obj;
            public double Due;
        }

        static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> s_StartQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();
        static readonly List<ScriptableObject> s_Scriptables = new List<ScriptableObject>();
        static readonly List<GameObject> s_PendingSync = new List<GameObject>();
        static readonly Dictionary<Type, Type[]> s_Required = new Dictionary<Type, Type[]>();
        static int s_DeferDepth, s_Phase, s_FixedStep, s_DeadObjects;
        static bool s_InFrame, s_Quiet;

        public static bool InFrame { get { return s_InFrame; } }

        // ================= frame loop =================
        public static void Step()
        {
            if (s_InFrame) throw new InvalidOperationException("EngineHost.Step called from inside a frame.");
            s_InFrame = true;
            try
            {
                AdvanceTime();
                s_Phase = PhaseStart;
                SceneManager.ProcessPending();
                RunStarts();
                RunFixedSteps();
                RunStarts();

                s_Phase = PhaseUpdate;
                CallAll(3);
                ResumeCoroutines(PhaseUpdate);
                Raise(Updated, Time.deltaTime);

                s_Phase = PhaseLate;
                CallAll(4);

                s_Phase = PhaseEndOfFrame;
                ResumeCoroutines(PhaseEndOfFrame);

                s_Phase = PhaseEnding;
                ProcessDestroys();
                Compact();
                if (FrameEnded != null)
                    foreach (Action h in FrameEnded.GetInvocationList())
                    {
                        try { h(); }
                        catch (Exception e) { Debug.LogException(e); }
                    }
            }
            finally
            {
                Time.s_InFixed = false;
                s_Phase = PhaseIdle;
                s_InFrame = false;
            }
        }

        public static void RunFrames(int n)
        {
            for (int i = 0; i < n; i++) Step();
        }

        // Runs enough frames for s seconds of unscaled game time.
        public static void RunSeconds(float s)
        {
            float step = FrameStep();
            int n = (int)Math.Ceiling(s / step - 1e-4);
            RunFrames(Math.Max(0, n));
        }

        // Runs frames until cond is true (checked before each frame); false if maxFrames ran out.
        public static bool RunUntil(Func<bool> cond, int maxFrames = 100000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (cond()) return true;
                Step();
            }
            return cond();
        }

        // Runs build with Awake/OnEnable held back until it returns (as a scene load does),
        // so that fields set on new components are in place before Awake.
        public static void Build(Action build)
        {
            BeginDefer();
            try { build(); }
            finally { EndDefer(); }
        }

        // Turns a GameObject tree into a prefab asset, as a prefab in a Unity project: out of every
        // scene, never awoken or updated, not found by Find*/FindObjectsOfType; Instantiate makes
        // live copies (active when the prefab's root is active).
        public static GameObject MakePrefab(GameObject go)
        {
            if (!Object.IsAlive(go)) return go;
            if (go.m_Transform.m_Parent != null) go.m_Transform.SetParentRaw(null);
            go.m_Scene?.m_Roots.Remove(go);
            go.m_Scene = null;
            go.m_IsAsset = true;
            HierarchyChanged(go);
            return go;
        }

        // Creates a prefab: setup fills it in before anything could be awoken.
        public static GameObject BuildPrefab(string name, Action<GameObject> setup)
        {
            GameObject go = null;
            BeginDefer();
            try
            {
                go = new GameObject(name);
                MakePrefab(go);
                setup?.Invoke(go);
            }
            finally { EndDefer(); }
            return go;
        }

        // Destroys every object, clears scenes, scene registrations and timers, resets Time.
        public static void Reset()
        {
            s_Quiet = true;
            try
            {
                s_DeferDepth = 0;
                s_PendingSync.Clear();
                foreach (var go in s_GameObjects.ToArray())
                    if (Object.IsAlive(go) && !go.m_Dying && go.m_Transform?.m_Parent == null)
                    {
                        try { DestroyGameObject(go); }
                        catch (Exception) { }
                    }
                foreach (var go in s_GameObjects.ToArray())
                {
                    foreach (var c in go.m_Components) c.m_Destroyed = true;
                    go.m_Destroyed = true;
                }
                foreach (var so in s_Scriptables) so.m_Destroyed = true;
                foreach (var co in s_Coroutines) co.m_Done = true;
                s_GameObjects.Clear();
                s_Behaviours.Clear();
                s_StartQueue.Clear();
                s_Coroutines.Clear();
                s_Destroys.Clear();
                s_Scriptables.Clear();
                s_DeadObjects = 0;
                s_FixedStep = 0;
                s_Phase = PhaseIdle;
                s_InFrame = false;
                SceneManager.ResetAll();
                Time.ResetAll();
            }
            finally { s_Quiet = false; }
            if (ResetDone != null)
                foreach (Action h in ResetDone.GetInvocationList())
                {
                    try { h(); }
                    catch (Exception e) { Debug.LogException(e); }
                }
        }

        static float FrameStep() { return Time.captureDeltaTime > 0f ? Time.captureDeltaTime : Time.DefaultStep; }

        static void AdvanceTime()
        {
            // Each frame advances by Time.captureDeltaTime when it is above zero and otherwise by
            // the fixed Time.DefaultStep, never by wall-clock time as in Unity's player, so the
            // same number of frames always gives the same game time.
            float step = FrameStep();
            Time.frameCount++;
            Time.s_UnscaledDeltaTime = step;
            Time.s_UnscaledTime += step;
            float dt = Math.Min(step, Time.maximumDeltaTime) * Time.timeScale;
            Time.s_DeltaTime = dt;
            Time.s_Time += dt;
        }

        static void RunFixedSteps()
        {
            float fdt = Time.fixedDeltaTime > 0f ? Time.fixedDeltaTime : Time.DefaultStep;
            int guard = 0;
            while (Time.s_FixedTime + fdt <= Time.s_Time + 1e-6)
            {
                if (++guard > 1000) { Time.s_FixedTime = Time.s_Time; break; }
                Time.s_FixedTime += fdt;
                s_FixedStep++;
                Time.s_InFixed = true;
                try
                {
                    s_Phase = PhaseFixed;
                    CallAll(2);
                    Raise(FixedStepped, fdt);
                    s_Phase = PhaseFixedResume;
                    ResumeCoroutines(PhaseFixed);
                }
                finally { Time.s_InFixed = false; }
            }
        }

        static void RunStarts()
        {
            for (int i = 0; i < s_StartQueue.Count; i++)
            {
                var b = s_StartQueue[i];
                b.m_StartQueued = false;
                if (b.m_Destroyed || b.m_Dying || b.m_Started || !b.m_OnEnableCalled) continue;
                b.m_Started = true;
                Messages.Call(b, b.m_Messages.Start);
            }
            s_StartQueue.Clear();
        }

        // which: 2 FixedUpdate, 3 Update, 4 LateUpdate. Behaviours added meanwhile wait for the next frame.
        static void CallAll(int which)
        {
            int n = s_Behaviours.Count;
            for (int i = 0; i < n; i++)
            {
                var b = s_Behaviours[i];
                if (!b.m_Started || !b.m_OnEnableCalled || b.m_Destroyed || b.m_Dying) continue;
                var set = b.m_Messages;
                var m = which == 2 ? set.FixedUpdate : which == 3 ? set.Update : set.LateUpdate;
                if (m != null) Messages.Call(b, m);
            }
        }

        static void Raise(Action<float> ev, float v)
        {
            if (ev == null) return;
            foreach (Action<float> h in ev.GetInvocationList())
            {
                try { h(v); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        static void Compact()
        {
            s_Coroutines.RemoveAll(c => c.m_Done);
            if (s_DeadObjects > 64)
            {
                s_GameObjects.RemoveAll(g => g.m_Destroyed);
                s_Behaviours.RemoveAll(b => b.m_Destroyed);
                s_Scriptables.RemoveAll(s => s.m_Destroyed);
                s_DeadObjects = 0;
            }
        }

        internal static void Report(Exception e)
        {
            if (!s_Quiet) Debug.LogException(e);
        }

        // ================= objects and components =================
        internal static void RegisterGameObject(GameObject go)
        {
            s_GameObjects.Add(go);
            var scene = SceneManager.SceneForNewObject();
            go.m_Scene = scene;
            scene.m_Roots.Add(go);
            if (s_DeferDepth > 0) s_PendingSync.Add(go);
        }

        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            for (int i = 0; i < s_GameObjects.Count; i++)
            {
                var go = s_GameObjects[i];
                if (!go.m_Destroyed) yield return go;
            }
        }

        // Visits live objects of a type (components, GameObjects, ScriptableObjects); stop when visit returns false.
        internal static void ForEachLiveObject(Type type, bool includeInactive, Func<Object, bool> visit)
        {
            bool wantGo = type.IsAssignableFrom(typeof(GameObject));
            bool wantComp = type.IsInterface || type.IsAssignableFrom(typeof(Component)) || typeof(Component).IsAssignableFrom(type);
            for (int i = 0; i < s_GameObjects.Count; i++)
            {
                var go = s_GameObjects[i];
                if (go.m_Destroyed || (includeInactive ? go.InAsset : !go.activeInHierarchy)) continue;
                if (wantGo && !visit(go)) return;
                if (!wantComp) continue;
                foreach (var c in go.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c) && !visit(c)) return;
            }
            if (type.IsInterface || type.IsAssignableFrom(typeof(ScriptableObject)) || typeof(ScriptableObject).IsAssignableFrom(type))
                foreach (var so in s_Scriptables.ToArray())
                    if (!so.m_Destroyed && type.IsInstanceOfType(so) && !visit(so)) return;
        }

        internal static Component CreateComponent(GameObject go, Type type)
        {
            var prev = Component.s_ConstructingOwner;
            Component.s_ConstructingOwner = go;
            Component c;
            try { c = (Component)Activator.CreateInstance(type, true); }
            catch (System.Reflection.TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            finally { Component.s_ConstructingOwner = prev; }
            c.m_GameObject = go;
            go.m_Components.Add(c);
            if (c is MonoBehaviour mb)
            {
                mb.m_Messages = Messages.For(type);
                s_Behaviours.Add(mb);
            }
            return c;
        }

        internal static Component AddComponentPublic(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type.IsInstanceOfType(go.m_Transform)) return null;
                return ReplaceTransform(go, type);
            }
            foreach (var req in RequiredTypes(type))
                if (go.GetComponent(req) == null && !req.IsAbstract && !req.IsInterface && typeof(Component).IsAssignableFrom(req))
                    AddComponentPublic(go, req);
            var c = CreateComponent(go, type);
            if (c is MonoBehaviour mb)
            {
                if (s_DeferDepth > 0) s_PendingSync.Add(go);
                else Sync(mb);
            }
            return c;
        }

        // Types named by [RequireComponent] attributes (read by shape, whatever the attribute's fields are called).
        static Type[] RequiredTypes(Type type)
        {
            if (s_Required.TryGetValue(type, out var arr)) return arr;
            var list = new List<Type>();
            foreach (var a in type.GetCustomAttributes(true))
            {
                var at = a.GetType();
                if (!at.Name.StartsWith("RequireComponent", StringComparison.Ordinal)) continue;
                foreach (var f in at.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                    if (f.FieldType == typeof(Type) && f.GetValue(a) is Type t && !list.Contains(t)) list.Add(t);
                foreach (var p in at.GetProperties())
                    if (p.PropertyType == typeof(Type) && p.GetIndexParameters().Length == 0 && p.GetValue(a) is Type t && !list.Contains(t)) list.Add(t);
            }
            arr = list.ToArray();
            s_Required[type] = arr;
            return arr;
        }

        // Swaps the GameObject's Transform for an instance of a Transform subclass (e.g. RectTransform).
        internal static Transform ReplaceTransform(GameObject go, Type type)
        {
            var old = go.m_Transform;
            var nt = (Transform)CreateComponent(go, type);
            go.m_Components.Remove(nt);
            go.m_Components[go.m_Components.IndexOf(old)] = nt;
            nt.localPosition = old.localPosition;
            nt.localRotation = old.localRotation;
            nt.localScale = old.localScale;
            nt.m_Parent = old.m_Parent;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = nt;
            foreach (var ch in old.m_Children) { ch.m_Parent = nt; nt.m_Children.Add(ch); }
            old.m_Children.Clear();
            old.m_Parent = null;
            old.m_Destroyed = true;
            go.m_Transform = nt;
            return nt;
        }

        internal static void AwakeScriptable(ScriptableObject so)
        {
            s_Scriptables.Add(so);
            so.m_Awoken = true;
            var set = Messages.For(so.GetType());
            Messages.Call(so, set.Awake);
            if (!so.m_Destroyed) Messages.Call(so, set.OnEnable);
        }

        // ================= activation =================
        internal static void BeginDefer() { s_DeferDepth++; }

        internal static void EndDefer()
        {
            if (s_DeferDepth > 0) s_DeferDepth--;
            if (s_DeferDepth > 0) return;
            while (s_PendingSync.Count > 0)
            {
                var list = s_PendingSync.ToArray();
                s_PendingSync.Clear();
                foreach (var go in list) SyncTree(go);
            }
        }

        internal static void HierarchyChanged(GameObject go)
        {
            if (go is null) return;
            if (s_DeferDepth > 0) s_PendingSync.Add(go);
            else SyncTree(go);
        }

        internal static void EnabledChanged(MonoBehaviour b)
        {
            if (b.m_GameObject is null) return;
            if (s_DeferDepth > 0) s_PendingSync.Add(b.m_GameObject);
            else Sync(b);
        }

        static void SyncTree(GameObject go)
        {
            if (go.m_Destroyed || go.m_Dying) return;
            foreach (var c in go.m_Components.ToArray())
                if (c is MonoBehaviour b) Sync(b);
            foreach (var child in go.m_Transform.m_Children.ToArray())
                SyncTree(child.m_GameObject);
        }

        // Brings one behaviour's messages in line with its state: Awake once when first active,
        // OnEnable/OnDisable when active-and-enabled changes, Start queued, coroutines stopped when inactive.
        static void Sync(MonoBehaviour b)
        {
            if (b.m_Destroyed || b.m_Dying) return;
            var go = b.m_GameObject;
            if (go is null) return;
            bool active = go.activeInHierarchy;
            if (active && !b.m_Awoken)
            {
                b.m_Awoken = true;
                Messages.Call(b, b.m_Messages.Awake);
                if (b.m_Destroyed || b.m_Dying) return;
                active = go.activeInHierarchy;
            }
            bool want = active && b.m_Enabled;
            if (want && !b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = true;
                if (!b.m_Started && !b.m_StartQueued)
                {
                    b.m_StartQueued = true;
                    s_StartQueue.Add(b);
                }
                Messages.Call(b, b.m_Messages.OnEnable);
            }
            else if (!want && b.m_OnEnableCalled)
            {
                b.m_OnEnableCalled = false;
                Messages.Call(b, b.m_Messages.OnDisable);
            }
            if (!go.activeInHierarchy && b.m_CoroutineCount > 0) StopCoroutines(b, null);
        }

        // ================= destroy =================
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                return;
            }
            s_Destroys.Add(new PendingDestroy { Obj = obj, Due = Time.s_Time + Math.Max(0f, t) });
        }

        static void ProcessDestroys()
        {
            for (int i = 0; i < s_Destroys.Count; i++)
            {
                var d = s_Destroys[i];
                if (d.Obj is null || d.Due > Time.s_Time + 1e-5) continue;
                s_Destroys[i] = default(PendingDestroy);
                DestroyNow(d.Obj);
            }
            s_Destroys.RemoveAll(d => d.Obj is null || d.Obj.m_Destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj) || obj.m_Dying) return;
            switch (obj)
            {
                case GameObject go: DestroyGameObject(go); break;
                case Transform _: Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); break;
                case Component c: DestroyComponent(c); break;
                case ScriptableObject so:
                    so.m_Dying = true;
                    var set = Messages.For(so.GetType());
                    Messages.Call(so, set.OnDisable);
                    if (so.m_Awoken) Messages.Call(so, set.OnDestroy);
                    so.m_Destroyed = true;
                    s_DeadObjects++;
                    break;
                default: obj.m_Destroyed = true; break;
            }
        }

        static void CollectTree(GameObject go, List<GameObject> list)
        {
            if (go.m_Destroyed || go.m_Dying) return;
            list.Add(go);
            foreach (var ch in go.m_Transform.m_Children) CollectTree(ch.m_GameObject, list);
        }

        internal static void DestroyGameObject(GameObject root)
        {
            var list = new List<GameObject>();
            CollectTree(root, list);
            if (list.Count == 0) return;
            foreach (var go in list)
            {
                go.m_Dying = true;
                foreach (var c in go.m_Components) c.m_Dying = true;
            }
            foreach (var go in list)
                foreach (var c in go.m_Components.ToArray())
                    if (c is MonoBehaviour b && b.m_OnEnableCalled)
                    {
                        b.m_OnEnableCalled = false;
                        Messages.Call(b, b.m_Messages.OnDisable);
                    }
            foreach (var go in list)
                foreach (var c in go.m_Components.ToArray())
                    if (c is MonoBehaviour b && b.m_Awoken) Messages.Call(b, b.m_Messages.OnDestroy);
            foreach (var go in list)
            {
                foreach (var c in go.m_Components)
                {
                    if (c is MonoBehaviour b && b.m_CoroutineCount > 0) StopCoroutines(b, null);
                    c.m_Destroyed = true;
                }
                go.m_Destroyed = true;
            }
            var t = root.m_Transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            else root.m_Scene?.m_Roots.Remove(root);
            s_DeadObjects += list.Count;
        }

        static void DestroyComponent(Component c)
        {
            c.m_Dying = true;
            if (c is MonoBehaviour b)
            {
                if (b.m_OnEnableCalled)
                {
                    b.m_OnEnableCalled = false;
                    Messages.Call(b, b.m_Messages.OnDisable);
                }
                if (b.m_Awoken) Messages.Call(b, b.m_Messages.OnDestroy);
                if (b.m_CoroutineCount > 0) StopCoroutines(b, null);
            }
            c.m_Destroyed = true;
            c.m_GameObject?.m_Components.Remove(c);
            s_DeadObjects++;
        }

        // ================= coroutines =================
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine)
        {
            if (mb.m_Destroyed || mb.m_Dying || mb.m_GameObject is null || !mb.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = mb, m_Routine = routine };
            s_Coroutines.Add(co);
            mb.m_CoroutineCount++;
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                bool more;
                object cur = null;
                try
                {
                    more = co.m_Routine.MoveNext();
                    if (more) cur = co.m_Routine.Current;
                }
                catch (Exception e)
                {
                    Report(e);
                    Finish(co);
                    return;
                }
                if (co.m_Done) return;
                if (!more) { Finish(co); return; }
                if (SetWait(co, cur)) return;
            }
        }

        // Returns false when the coroutine should go on at once.
        static bool SetWait(Coroutine co, object y)
        {
            co.m_ReadyFrame = Time.frameCount + 1;
            switch (y)
            {
                case null:
                    co.m_Wait = WaitFrame;
                    return true;
                case WaitForSeconds w:
                    co.m_Wait = WaitTime;
                    co.m_ResumeTime = Time.timeAsDouble + w.m_Seconds;
                    return true;
                case WaitForFixedUpdate _:
                    co.m_Wait = WaitFixed;
                    co.m_ReadyFrame = s_InFrame && s_Phase == PhaseFixed ? s_FixedStep : s_FixedStep + 1;
                    return true;
                case WaitForEndOfFrame _:
                    co.m_Wait = WaitEndOfFrame;
                    co.m_ReadyFrame = s_InFrame && s_Phase < PhaseEndOfFrame ? Time.frameCount : Time.frameCount + 1;
                    return true;
                case Coroutine c:
                    if (c.m_Done) return false;
                    co.m_Wait = WaitCoroutine;
                    co.m_WaitingOn = c;
                    (c.m_Waiters ?? (c.m_Waiters = new List<Coroutine>())).Add(co);
                    return true;
                case AsyncOperation op:
                    co.m_Wait = WaitOp;
                    co.m_Op = op;
                    return true;
                case IEnumerator e:
                    var child = new Coroutine { m_Owner = co.m_Owner, m_Routine = e };
                    s_Coroutines.Add(child);
                    co.m_Owner.m_CoroutineCount++;
                    Advance(child);
                    if (child.m_Done) return false;
                    co.m_Child = child;
                    co.m_Wait = WaitCoroutine;
                    co.m_WaitingOn = child;
                    (child.m_Waiters ?? (child.m_Waiters = new List<Coroutine>())).Add(co);
                    return true;
                default:
                    co.m_Wait = WaitFrame;
                    return true;
            }
        }

        static void Finish(Coroutine co)
        {
            if (co.m_Done) return;
            co.m_Done = true;
            co.m_Owner.m_CoroutineCount--;
            var waiters = co.m_Waiters;
            co.m_Waiters = null;
            if (waiters == null) return;
            foreach (var w in waiters)
            {
                if (w.m_Done || w.m_WaitingOn != co) continue;
                w.m_WaitingOn = null;
                w.m_Child = null;
                w.m_Wait = WaitNone;
                Advance(w);
            }
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co.m_Done) return;
            co.m_Done = true;
            co.m_Stopped = true;
            co.m_Owner.m_CoroutineCount--;
            if (co.m_Child != null) StopCoroutine(co.m_Child);
        }

        internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> match)
        {
            if (mb.m_CoroutineCount <= 0) return;
            foreach (var co in s_Coroutines.ToArray())
                if (!co.m_Done && co.m_Owner == (object)mb && (match == null || match(co))) StopCoroutine(co);
        }

        static void ResumeCoroutines(int phase)
        {
            int n = s_Coroutines.Count;
            int frame = Time.frameCount;
            for (int i = 0; i < n; i++)
            {
                var co = s_Coroutines[i];
                if (co.m_Done) continue;
                bool ready;
                switch (co.m_Wait)
                {
                    case WaitFrame: ready = phase == PhaseUpdate && frame >= co.m_ReadyFrame; break;
                    case WaitTime: ready = phase == PhaseUpdate && frame >= co.m_ReadyFrame && Time.s_Time + 1e-5 >= co.m_ResumeTime; break;
                    case WaitOp: ready = phase == PhaseUpdate && frame >= co.m_ReadyFrame && (co.m_Op == null || co.m_Op.isDone); break;
                    case WaitFixed: ready = phase == PhaseFixed && s_FixedStep >= co.m_ReadyFrame; break;
                    case WaitEndOfFrame: ready = phase == PhaseEndOfFrame && frame >= co.m_ReadyFrame; break;
                    default: ready = false; break;
                }
                if (!ready) continue;
                co.m_Wait = WaitNone;
                co.m_Op = null;
                Advance(co);
            }
        }
    }
}
