// Stand-in for Unity's engine: audio (AudioSource, AudioClip, AudioListener, AudioMixer, AudioMixerGroup).
// Nothing is heard: a source "plays" its clip for the clip's length in game time, and
// AudioSource.Played tells the host each time a clip starts.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Length in seconds; the host may set it.</summary>
        public float length = 1f;

        public AudioClip() { }
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        /// <summary>While true, no source advances.</summary>
        public static bool pause;
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Raised when a clip starts (Play, after its delay, or PlayOneShot).</summary>
        public static event Action<AudioSource, AudioClip> Played;

        class State
        {
            public bool playing, paused;
            public float time, delay;
            public readonly List<float> oneShots = new List<float>();
        }

        // Playback state lives outside the instance, so a copy made by Instantiate starts silent.
        static readonly ConditionalWeakTable<AudioSource, State> states = new ConditionalWeakTable<AudioSource, State>();
        static readonly HashSet<AudioSource> live = new HashSet<AudioSource>(ReferenceEqualityComparer.Instance);

#pragma warning disable CA2255
        [ModuleInitializer]
        internal static void Hook() => EngineHost.Updated += Tick;
#pragma warning restore CA2255

        static void Tick(float deltaTime)
        {
            if (AudioListener.pause) return;
            foreach (var s in new List<AudioSource>(live))
            {
                if (s == null) { live.Remove(s); continue; }
                if (s.isActiveAndEnabled) s.Advance(deltaTime);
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

        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool playOnAwake = true;
        public AudioMixerGroup outputAudioMixerGroup;

        public bool isPlaying => (S.playing && !S.paused) || S.oneShots.Count > 0;

        void OnEnable()
        {
            if (playOnAwake && clip != null) Play();
        }

        void OnDisable() => Stop();
        void OnDestroy() => live.Remove(this);

        public void Play() => Play(0UL);

        /// <summary>Plays after a delay given in samples at 44.1 kHz.</summary>
        public void Play(ulong delay)
        {
            var s = S;
            s.playing = clip != null;
            s.paused = false;
            s.time = 0f;
            s.delay = delay / 44100f;
            if (s.playing && s.delay <= 0f) Played?.Invoke(this, clip);
        }

        public void Stop()
        {
            var s = S;
            s.playing = s.paused = false;
            s.time = s.delay = 0f;
            s.oneShots.Clear();
        }

        void Advance(float deltaTime)
        {
            var s = S;
            float step = deltaTime * Math.Abs(pitch);
            for (int i = s.oneShots.Count - 1; i >= 0; i--)
                if ((s.oneShots[i] -= step) <= 0f) s.oneShots.RemoveAt(i);
            if (!s.playing || s.paused) return;
            if (clip == null) { s.playing = false; return; }
            if (s.delay > 0f)
            {
                s.delay -= deltaTime;
                if (s.delay > 0f) return;
                Played?.Invoke(this, clip);
                return;
            }
            s.time += step;
            float length = clip.length > 0f ? clip.length : 0f;
            if (s.time < length) return;
            if (loop && length > 0f) s.time %= length;
            else { s.playing = false; s.time = 0f; }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();

        /// <summary>
        /// Any name is stored and true is returned, whereas Unity's SetFloat returns false for a
        /// name that is not an exposed parameter of the mixer; GetFloat here likewise knows only
        /// names that were set before.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
    }
}
