// Stand-in for UnityEngine (Unity engine): keyboard, joystick buttons and axes.
// The host presses and releases keys and buttons and sets axes; "down" and "up" last until the frame ends.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Input
    {
        static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>(), keysUp = new HashSet<KeyCode>();
        static readonly HashSet<string> buttonsHeld = new HashSet<string>(), buttonsDown = new HashSet<string>(), buttonsUp = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static string[] joystickNames = new string[0];

#pragma warning disable CA2255 // the engine library itself hooks into the frame loop
        [ModuleInitializer]
        internal static void HookFrameEnd() => EngineHost.FrameEnded += EndFrame;
#pragma warning restore CA2255

        static void EndFrame()
        {
            keysDown.Clear(); keysUp.Clear();
            buttonsDown.Clear(); buttonsUp.Clear();
        }

        // Host side.
        public static void SetKey(KeyCode key, bool down) => Press(keysHeld, keysDown, keysUp, key, down);
        public static void SetAxis(string name, float value) => axes[name ?? ""] = value;

        public static void ClearAll()
        {
            keysHeld.Clear(); buttonsHeld.Clear(); axes.Clear();
            EndFrame();
        }

        static void Press<T>(HashSet<T> held, HashSet<T> down, HashSet<T> up, T item, bool press)
        {
            if (press ? held.Add(item) : held.Remove(item)) (press ? down : up).Add(item);
        }

        // Game side.
        public static bool anyKey => keysHeld.Count > 0 || buttonsHeld.Count > 0;
        public static bool anyKeyDown => keysDown.Count > 0 || buttonsDown.Count > 0;

        public static bool GetKey(KeyCode key) => keysHeld.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        /// <summary>
        /// An axis the host never set reads 0 here, unlike Unity, which throws an ArgumentException
        /// for an axis that is not set up.
        /// </summary>
        public static float GetAxisRaw(string name) => axes.TryGetValue(name ?? "", out float v) ? v : 0f;

        /// <summary>
        /// Always an empty array in this stub, since nothing fills joystickNames, unlike Unity,
        /// which lists the connected joysticks.
        /// </summary>
        public static string[] GetJoystickNames() => (string[])joystickNames.Clone();
    }
}
