using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace NORROVIO.Start
{
    /// <summary>
    /// The start program: does the host's part (scenes, frames, keys) and prints
    /// what happens. Keys come from a script (--keys FILE) or standard input,
    /// one command a line: "wait S", "press KEY", "release KEY", "tap KEY",
    /// "hold KEY S", "status", and the mouse's part on the UI: "click NAME"
    /// (a button or toggle), "set NAME VALUE" (a slider) ('#' starts a comment).
    /// KEY is a KeyCode name; NAME is the UI object's name.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            TextReader input = Console.In;
            float tail = 1f;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--keys" && i + 1 < args.Length) input = File.OpenText(args[++i]);
                else if (args[i] == "--tail" && i + 1 < args.Length) tail = float.Parse(args[++i], System.Globalization.CultureInfo.InvariantCulture);
            }

            // Unity's player runs with its own folder as the working directory:
            // here the saves go under the persistent data folder.
            Directory.CreateDirectory(Application.persistentDataPath);
            Directory.SetCurrentDirectory(Application.persistentDataPath);
            Console.WriteLine("[host] data folder " + Application.persistentDataPath);

            var host = new Host();
            host.Attach();
            GameScenes.RegisterAll();
            GameScenes.Boot();

            string line;
            while ((line = input.ReadLine()) != null && !Application.quitRequested)
            {
                if (!host.Run(line)) Console.WriteLine("[host] unknown command: " + line);
            }
            host.Wait(tail);
            host.Status();
            return 0;
        }
    }

    /// <summary>Runs frames and prints scene changes, sounds, logs, the player and the camera.</summary>
    public class Host
    {
        string m_LastPlayer;
        float m_NextReport;

        public void Attach()
        {
            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine(string.Format("[{0,6:F2}] scene loaded: {1}", Time.time, scene.name));
            SceneManager.sceneUnloaded += scene => Console.WriteLine(string.Format("[{0,6:F2}] scene unloaded: {1}", Time.time, scene.name));
            AudioSource.Played += (source, clip) => Console.WriteLine(string.Format("[{0,6:F2}] sound: {1}", Time.time, clip != null ? clip.name : "(none)"));
            Debug.Logged += (type, message) => Console.WriteLine(string.Format("[{0,6:F2}] {1}: {2}", Time.time, type, message));
        }

        public bool Run(string line)
        {
            int hash = line.IndexOf('#');
            if (hash >= 0) line = line.Substring(0, hash);
            var word = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (word.Length == 0) return true;
            KeyCode key;
            switch (word[0])
            {
                case "wait": Wait(Number(word, 1)); return true;
                case "status": Status(); return true;
                case "click": return word.Length > 1 && Click(word[1]);
                case "set": return word.Length > 2 && Set(word[1], Number(word, 2));
                case "press":
                case "release":
                case "tap":
                case "hold":
                    if (word.Length < 2 || !Enum.TryParse(word[1], true, out key)) return false;
                    if (word[0] != "release") Input.SetKey(key, true);
                    if (word[0] == "tap") Step();
                    if (word[0] == "hold") Wait(Number(word, 2));
                    if (word[0] != "press") Input.SetKey(key, false);
                    return true;
            }
            return false;
        }

        // The active UI object of that name, as a mouse would find it on screen.
        static T FindUi<T>(string name) where T : Component
        {
            foreach (var ui in Object.FindObjectsOfType<T>())
                if (ui.name == name) return ui;
            Console.WriteLine("[host] no active " + typeof(T).Name + " named " + name);
            return null;
        }

        bool Click(string name)
        {
            var button = FindUi<UnityEngine.UI.Selectable>(name);
            if (button is UnityEngine.UI.Button) ((UnityEngine.UI.Button)button).Press();
            else if (button is UnityEngine.UI.Toggle && button.IsInteractable()) ((UnityEngine.UI.Toggle)button).isOn = !((UnityEngine.UI.Toggle)button).isOn;
            if (button != null) Step();
            return true;
        }

        bool Set(string name, float value)
        {
            var slider = FindUi<UnityEngine.UI.Slider>(name);
            if (slider != null && slider.IsInteractable()) slider.value = value;
            if (slider != null) Step();
            return true;
        }

        static float Number(string[] word, int index)
        {
            return word.Length > index ? float.Parse(word[index], System.Globalization.CultureInfo.InvariantCulture) : 1f;
        }

        public void Wait(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            while (Time.unscaledTime < end - 1e-4f && !Application.quitRequested) Step();
        }

        void Step()
        {
            EngineHost.Step();
            if (Time.unscaledTime >= m_NextReport)
            {
                m_NextReport = Time.unscaledTime + 0.5f;
                Report(false);
            }
        }

        public void Status() { Report(true); }

        void Report(bool always)
        {
            var player = GameObject.FindGameObjectWithTag("Player");
            if (player == null) return;
            var hp = player.GetComponent<HP_Status>();
            var stamina = player.GetComponent<Stamina_Status>();
            var p = player.transform.position;
            string text = string.Format("player x={0:F2} y={1:F2} HP={2} arrows={3}", p.x, p.y,
                hp != null ? hp.hp : 0, stamina != null ? stamina.stamina : 0);
            var camera = GameObject.FindGameObjectWithTag("MainCamera");
            if (camera != null) text += string.Format(" camera x={0:F2} y={1:F2}", camera.transform.position.x, camera.transform.position.y);
            if (always || text != m_LastPlayer) Console.WriteLine(string.Format("[{0,6:F2}] {1}", Time.time, text));
            m_LastPlayer = text;
        }
    }
}
