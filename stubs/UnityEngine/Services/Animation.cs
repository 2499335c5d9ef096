// Stand-in for Unity's engine: animation (Animator, AnimatorStateInfo, RuntimeAnimatorController,
// AnimatorOverrideController, AnimationClip, AnimationEvent).
// There is no state machine: Play and SetTrigger set the current state by name, and the state's
// normalizedTime grows with game time over the length of the clip named like the state (1 s when
// no such clip exists). The base layer's clip moves the root by its averageSpeed: deltaPosition, then
// OnAnimatorMove on the GameObject. Animation events are not fired.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        /// <summary>Length in seconds; the host may set it.</summary>
        public float length = 1f;
        /// <summary>Root motion per second in the animator's local space; the host may set it.</summary>
        public Vector3 averageSpeed;

        public AnimationClip() { }
        public AnimationClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class RuntimeAnimatorController : Object
    {
        AnimationClip[] clips = new AnimationClip[0];

        public RuntimeAnimatorController() { }
        public RuntimeAnimatorController(string name, params AnimationClip[] clips) { this.name = name; animationClips = clips; }

        /// <summary>The clips of the controller; the host may set them.</summary>
        public virtual AnimationClip[] animationClips
        {
            get => clips;
            set => clips = value ?? new AnimationClip[0];
        }

        /// <summary>The clip that plays for the state of the given name, or null.</summary>
        internal virtual AnimationClip FindClip(string stateName)
        {
            foreach (var c in animationClips)
                if (c != null && c.name == stateName) return c;
            return null;
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly Dictionary<string, AnimationClip> overrides = new Dictionary<string, AnimationClip>();

        public AnimatorOverrideController() { }
        public AnimatorOverrideController(RuntimeAnimatorController controller) { runtimeAnimatorController = controller; }

        /// <summary>The controller whose clips are overridden.</summary>
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        /// <summary>Override clip for the original clip of that name (null when not overridden).</summary>
        public AnimationClip this[string name]
        {
            get => overrides.TryGetValue(name, out var c) ? c : null;
            set => overrides[name] = value;
        }

        /// <summary>The original clips, each replaced by its override where one is set.</summary>
        public override AnimationClip[] animationClips
        {
            get
            {
                var source = runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : new AnimationClip[0];
                var result = new AnimationClip[source.Length];
                for (int i = 0; i < source.Length; i++)
                    result[i] = source[i] != null && this[source[i].name] != null ? this[source[i].name] : source[i];
                return result;
            }
            set => base.animationClips = value;
        }

        internal override AnimationClip FindClip(string stateName)
        {
            var original = runtimeAnimatorController != null ? runtimeAnimatorController.FindClip(stateName) : null;
            return this[original != null ? original.name : stateName] ?? original;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        internal string layerName;

        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public float speed { get; internal set; }
        public int shortNameHash => Animator.StringToHash(name ?? "");
        public int fullPathHash => Animator.StringToHash((layerName ?? "Base Layer") + "." + (name ?? ""));

        /// <summary>True for the state's name or its full path ("Layer.name").</summary>
        public bool IsName(string name) =>
            name != null && (name == (this.name ?? "") || name == (layerName ?? "Base Layer") + "." + (this.name ?? ""));
    }

    public class AnimationEvent
    {
        public string functionName { get; set; }
        public string stringParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
        public AnimatorStateInfo animatorStateInfo { get; set; }
    }

    public class Animator : Behaviour
    {
        class Layer
        {
            public string name;
            public string state = "";
            public float time;
        }

        class State
        {
            public readonly List<Layer> layers = new List<Layer> { new Layer { name = "Base Layer" } };
            public readonly Dictionary<int, float> floats = new Dictionary<int, float>();
            public readonly Dictionary<int, int> ints = new Dictionary<int, int>();
            public readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
            public readonly HashSet<int> triggers = new HashSet<int>();
            public float speed = 1f;
            public Vector3 deltaPosition;

            public void Rebind()
            {
                layers.Clear();
                layers.Add(new Layer { name = "Base Layer" });
                floats.Clear(); ints.Clear(); bools.Clear(); triggers.Clear();
            }
        }

        // Runtime state lives outside the instance, so a copy made by Instantiate starts fresh as in Unity.
        static readonly ConditionalWeakTable<Animator, State> states = new ConditionalWeakTable<Animator, State>();
        static readonly HashSet<Animator> live = new HashSet<Animator>(ReferenceEqualityComparer.Instance);
        static readonly Dictionary<int, string> names = new Dictionary<int, string>();

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void Hook() => EngineHost.Updated += Tick;
#pragma warning restore CA2255

        static void Tick(float deltaTime)
        {
            foreach (var a in new List<Animator>(live))
            {
                if (a == null) { live.Remove(a); continue; }
                if (a.isActiveAndEnabled) a.Advance(deltaTime);
                else a.S.Rebind();   // disabled or deactivated: back to the default state, as Unity does
            }
        }

        State S
        {
            get
            {
                live.Add(this);
                return states.GetValue(this, _ => new State());
            }
        }

        RuntimeAnimatorController controller;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set => controller = value;
        }

        public float speed
        {
            get => S.speed;
            set => S.speed = value;
        }

        /// <summary>World-space root motion of the last update.</summary>
        public Vector3 deltaPosition => S.deltaPosition;

        void Awake() => _ = S;
        void OnEnable() => _ = S;
        void OnDestroy() => live.Remove(this);

        /// <summary>Deterministic hash of a name (CRC-32 of its UTF-8 bytes).</summary>
        public static int StringToHash(string name)
        {
            name ??= "";
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            int hash = unchecked((int)~crc);
            names.TryAdd(hash, name);
            return hash;
        }

        /// <summary>
        /// For a hash that StringToHash never returned, Play and SetTrigger get the hash's digits
        /// as a state name; Unity matches states by hash.
        /// </summary>
        static string NameOf(int hash) => names.TryGetValue(hash, out var n) ? n : hash.ToString();

        // ---- parameters ----
        public void SetFloat(string name, float value) => S.floats[StringToHash(name)] = value;
        public void SetBool(string name, bool value) => S.bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => S.bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => S.bools.TryGetValue(id, out var v) && v;

        /// <summary>Sets the trigger and, with no state machine to follow it, makes the state of that name current
        /// (restarting it unless it already is). The trigger counts as consumed at the next update.</summary>
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id)
        {
            S.bools[id] = true;
            S.triggers.Add(id);
            Play(NameOf(id), 0);
        }

        // ---- states ----
        Layer LayerAt(int index)
        {
            var layers = S.layers;
            // Layer -1, Play's default, is the base layer here; Unity's Play searches every layer
            // for the first state of that name.
            if (index < 0) index = 0;
            while (layers.Count <= index) layers.Add(new Layer { name = "Layer " + layers.Count });
            return layers[index];
        }

        /// <summary>Index of the named layer; a name not seen before becomes a new layer.</summary>
        public int GetLayerIndex(string layerName)
        {
            var layers = S.layers;
            for (int i = 0; i < layers.Count; i++)
                if (layers[i].name == layerName) return i;
            // Unity's GetLayerIndex gives -1 for an unknown name instead of adding a layer.
            layers.Add(new Layer { name = layerName });
            return layers.Count - 1;
        }

        /// <summary>Makes the state (short name or "Layer.name") current. Without a normalizedTime a state already playing continues,
        /// another one starts from 0.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var l = LayerAt(layer);
            stateName ??= "";
            if (stateName.StartsWith(l.name + ".")) stateName = stateName.Substring(l.name.Length + 1);
            StringToHash(stateName);
            names[StringToHash(l.name + "." + stateName)] = stateName;
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (l.state == stateName) return;
                normalizedTime = 0f;
            }
            l.state = stateName;
            l.time = normalizedTime * ClipLength(l.state);
        }

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            Play(NameOf(stateNameHash), layer, normalizedTime);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var l = LayerAt(layerIndex);
            float length = ClipLength(l.state);
            return new AnimatorStateInfo
            {
                name = l.state, layerName = l.name, normalizedTime = l.time / length, length = length, speed = 1f
            };
        }

        /// <summary>Always false: states change at once, with no blended transition.</summary>
        public bool IsInTransition(int layerIndex) { return false; }

        float ClipLength(string state)
        {
            var clip = controller != null ? controller.FindClip(state) : null;
            return clip != null && clip.length > 0f ? clip.length : 1f;
        }

        /// <summary>Advances the animator by deltaTime seconds (scaled by speed).</summary>
        public void Update(float deltaTime) => Advance(deltaTime);

        void Advance(float deltaTime)
        {
            var s = S;
            foreach (var l in s.layers) l.time += deltaTime * s.speed;
            foreach (int id in s.triggers) s.bools[id] = false;
            s.triggers.Clear();
            var clip = controller != null ? controller.FindClip(s.layers[0].state) : null;
            // The transform is never moved here; Unity, with applyRootMotion on and no
            // OnAnimatorMove receiver, applies the root motion to it itself.
            s.deltaPosition = clip != null ? transform.TransformVector(clip.averageSpeed * (deltaTime * s.speed)) : Vector3.zero;
            gameObject.SendMessage("OnAnimatorMove", SendMessageOptions.DontRequireReceiver);
        }
    }
}
