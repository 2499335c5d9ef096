// Stand-in for UnityEngine (Unity engine): editor drawing helpers (Gizmos, GUILayout).
// They draw nothing; Gizmos keeps its colour.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }

    public sealed class GUILayoutOption { GUILayoutOption() { } }

    public static class GUILayout
    {
        public static void Label(string text, params GUILayoutOption[] options) { }
    }
}
