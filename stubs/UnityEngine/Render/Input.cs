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
        public static void SetButton(string name, bool down) => Press(buttonsHeld, buttonsDown, buttonsUp, name ?? "", down);
        public static void SetAxis(string name, float value) => axes[name ?? ""] = value;
        public static void SetJoystickNames(params string[] names) => joystickNames = (string[])(names ?? new string[0]).Clone();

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
        public static bool GetKeyUp(KeyCode key) => keysUp.Contains(key);
        public static bool GetKey(string name) => GetKey(KeyFromName(name));
        public static bool GetKeyDown(string name) => GetKeyDown(KeyFromName(name));
        public static bool GetKeyUp(string name) => GetKeyUp(KeyFromName(name));

        public static bool GetButton(string name) => buttonsHeld.Contains(name ?? "");
        public static bool GetButtonDown(string name) => buttonsDown.Contains(name ?? "");
        public static bool GetButtonUp(string name) => buttonsUp.Contains(name ?? "");

        // Unknown axes read 0.
        public static float GetAxis(string name) => GetAxisRaw(name);
        public static float GetAxisRaw(string name) => axes.TryGetValue(name ?? "", out float v) ? v : 0f;

        public static string[] GetJoystickNames() => (string[])joystickNames.Clone();

        // Unity's key names: "a", "1", "[1]", "up", "left shift", "joystick 1 button 0", "f1", ...
        static KeyCode KeyFromName(string name)
        {
            string n = (name ?? "").Trim().ToLowerInvariant();
            if (n.Length == 1 && n[0] >= 'a' && n[0] <= 'z') return KeyCode.A + (n[0] - 'a');
            if (n.Length == 1 && n[0] >= '0' && n[0] <= '9') return KeyCode.Alpha0 + (n[0] - '0');
            if (n.Length == 3 && n[0] == '[' && n[1] >= '0' && n[1] <= '9') return KeyCode.Keypad0 + (n[1] - '0');
            switch (n)
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "enter": return KeyCode.KeypadEnter;
                case "left ctrl": return KeyCode.LeftControl;
                case "right ctrl": return KeyCode.RightControl;
                case "left cmd": return KeyCode.LeftCommand;
                case "right cmd": return KeyCode.RightCommand;
            }
            return Enum.TryParse(n.Replace(" ", ""), true, out KeyCode key) && !char.IsDigit(n[0]) ? key : KeyCode.None;
        }
    }
}
