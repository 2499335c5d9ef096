// Stand-in for UnityEngine (Unity engine): renderers, sorting layers and particle systems.
// Nothing is drawn; the components keep the values that scripts set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        int layerId;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get => layerId; set => layerId = SortingLayer.IsValid(value) ? value : 0; }
        public string sortingLayerName { get => SortingLayer.IDToName(layerId); set => layerId = SortingLayer.NameToID(value); }
        public bool receiveShadows { get; set; } = true;
        public Material sharedMaterial { get; set; }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        /// <summary>
        /// Returns the shared mesh itself in this stub, unlike Unity, whose mesh getter makes and
        /// keeps a copy for this filter on first access.
        /// </summary>
        public Mesh mesh { get => sharedMesh; set => sharedMesh = value; }
    }

    // Sorting layers: "Default" (id 0) plus the names the host adds, in order.
    public struct SortingLayer
    {
        static readonly List<(string name, int id)> table = new List<(string, int)> { ("Default", 0) };

        public int id { get; private set; }

        public static SortingLayer[] layers
        {
            get
            {
                var result = new SortingLayer[table.Count];
                for (int i = 0; i < table.Count; i++) result[i] = new SortingLayer { id = table[i].id };
                return result;
            }
        }

        // Host side: adds a layer after the existing ones (or finds it) and returns its id.
        public static int Add(string name, int id = -1)
        {
            int index = table.FindIndex(l => l.name == name);
            if (index >= 0) return table[index].id;
            if (id < 0 || IsValid(id)) { id = 0; foreach (var l in table) id = System.Math.Max(id, l.id + 1); }
            table.Add((name, id));
            return id;
        }

        public static int NameToID(string name) { int i = table.FindIndex(l => l.name == name); return i < 0 ? 0 : table[i].id; }
        public static string IDToName(int id) { int i = table.FindIndex(l => l.id == id); return i < 0 ? "<unknown layer>" : table[i].name; }
        public static bool IsValid(int id) => table.FindIndex(l => l.id == id) >= 0;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public float time { get; set; }

        /// <summary>
        /// Play and Pause only flip the flags here: withChildren is ignored, unlike Unity, and time
        /// never advances.
        /// </summary>
        public void Play(bool withChildren = true) { isPlaying = true; isPaused = false; }
        public void Pause(bool withChildren = true) { isPlaying = false; isPaused = true; }
    }
}
