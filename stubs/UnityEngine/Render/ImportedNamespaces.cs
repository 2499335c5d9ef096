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
    }
}

namespace Unity.Collections
{
    public enum Allocator { }
}
