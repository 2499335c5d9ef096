// Stand-in for Unity's engine: application, screen, display and system information
// (Application, RuntimePlatform, Screen, Resolution, Display, SystemInfo).
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7,
        IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17
    }

    public static class Application
    {
        /// <summary>Set by Quit(); the host reads it and stops its frame loop.</summary>
        public static bool quitRequested;

        /// <summary>Raised by Quit().</summary>
        public static event Action Quitting;

        /// <summary>Settable so a host or test can pick the branch the game takes per platform.</summary>
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

        public static bool isPlaying => true;
        public static string unityVersion => "2019.4.40f1";

        /// <summary>NORROVIO_DATA_PATH if set, else a folder under the local application data; created on demand.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("NORROVIO_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    string root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    if (string.IsNullOrEmpty(root)) root = Path.GetTempPath();
                    path = Path.Combine(root, "NORROVIO");
                }
                // The folder comes from an environment variable or local application data here,
                // not from the company and product names as in Unity, and reading the property
                // creates it.
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>NORROVIO_STREAMING_PATH if set, else "StreamingAssets" next to the program.</summary>
        public static string streamingAssetsPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("NORROVIO_STREAMING_PATH");
                return string.IsNullOrEmpty(path) ? Path.Combine(AppContext.BaseDirectory, "StreamingAssets") : path;
            }
        }

        /// <summary>
        /// Quit only sets the flag and raises Quitting in this stub; it is the host's frame loop
        /// that stops, and nothing closes here.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
            Quitting?.Invoke();
        }
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        static int w = 1920, h = 1080;

        public static int width => w;
        public static int height => h;
        public static bool fullScreen = true;
        public static Resolution currentResolution =>
            new Resolution { width = Display.main.systemWidth, height = Display.main.systemHeight, refreshRate = 60 };

        /// <summary>
        /// The new size applies at once in this stub, unlike Unity, which switches the resolution
        /// only when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            w = width;
            h = height;
            fullScreen = fullscreen;
        }
    }

    public class Display
    {
        public static Display main = new Display();

        public int systemWidth = 1920;
        public int systemHeight = 1080;
    }

    public enum NPOTSupport { None = 0, Restricted = 1, Full = 2 }

    public static class SystemInfo
    {
        // The running machine's facts; nothing is drawn, so the graphics device is Unity's null device.
        public static string deviceModel => Environment.MachineName;
        public static string operatingSystem => RuntimeInformation.OSDescription + (Environment.Is64BitOperatingSystem ? " 64bit" : "");
        public static string processorType => RuntimeInformation.ProcessArchitecture + " (" + Environment.ProcessorCount + " cores)";
        public static string graphicsDeviceName => "Null Device";
        public static int graphicsDeviceID => 0;
        public static string graphicsDeviceVendor => "None";
        public static string graphicsDeviceVersion => "Null";
        public static int graphicsShaderLevel => 50;
        /// <summary>
        /// Comes from the memory the .NET garbage collector reports as available, in megabytes,
        /// which can be lower than the machine's physical memory that Unity reports.
        /// </summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static int graphicsMemorySize => 4096;
        public static int maxTextureSize => 16384;
        public static NPOTSupport npotSupport => NPOTSupport.Full;
        public static int supportedRenderTargetCount => 8;
        public static bool supports2DArrayTextures => true;
        public static bool supportsImageEffects => true;
        public static Rendering.CopyTextureSupport copyTextureSupport =>
            Rendering.CopyTextureSupport.Basic | Rendering.CopyTextureSupport.Copy3D |
            Rendering.CopyTextureSupport.DifferentTypes | Rendering.CopyTextureSupport.TextureToRT |
            Rendering.CopyTextureSupport.RTToTexture;
        public static bool graphicsMultiThreaded => false;
        public static bool supportsInstancing => true;
        public static int supportsMultisampledTextures => 1;

        /// <summary>
        /// These three checks answer true for any format in this stub, unlike Unity, which asks the
        /// graphics device.
        /// </summary>
        public static bool SupportsRenderTextureFormat(RenderTextureFormat format) => true;
        public static bool SupportsBlendingOnRenderTextureFormat(RenderTextureFormat format) => true;
        public static bool SupportsTextureFormat(TextureFormat format) => true;
    }
}

namespace UnityEngine.Rendering
{
    [Flags]
    public enum CopyTextureSupport
    {
        None = 0, Basic = 1, Copy3D = 2, DifferentTypes = 4, TextureToRT = 8, RTToTexture = 16
    }
}
