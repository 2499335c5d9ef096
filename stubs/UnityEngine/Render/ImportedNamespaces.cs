// Stand-in for UnityEngine (Unity engine): namespaces the game imports (Video, Profiling,
// Unity.Collections) with the little they hold here. Nothing is played or measured.
namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour { }
}

namespace UnityEngine.Profiling
{
    public static class Profiler
    {
        public static void BeginSample(string name) { }
        public static void BeginSample(string name, Object targetObject) { }
        public static void EndSample() { }
    }
}

namespace Unity.Collections
{
    public enum Allocator { Invalid = 0, None = 1, Temp = 2, TempJob = 3, Persistent = 4, AudioKernel = 5 }
}
