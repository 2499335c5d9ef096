// Stand-in for UnityEngine (Unity engine): layer masks and the layer-name table (LayerMask).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask : IEquatable<LayerMask>
    {
        static readonly string[] s_Names = CreateNames();

        static string[] CreateNames()
        {
            var names = new string[32];
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
            return names;
        }

        int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        // Names a layer (0..31) for the game; null or empty clears it.
        public static void SetLayerName(int layer, string name)
        {
            // Unity's LayerMask has no such setter because its names come from the project's layer
            // settings; here they live in this static table and can change at run time.
            if (layer < 0 || layer > 31) throw new ArgumentOutOfRangeException(nameof(layer), "Layer must be in 0..31.");
            s_Names[layer] = string.IsNullOrEmpty(name) ? null : name;
        }

        // -1 for an unknown name.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            for (int i = 0; i < 32; i++) if (s_Names[i] == layerName) return i;
            return -1;
        }

        // Empty string for an unnamed or out-of-range layer.
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? s_Names[layer] ?? "" : "";

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (var name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }

        public bool Equals(LayerMask other) => m_Mask == other.m_Mask;
        public override bool Equals(object other) => other is LayerMask m && Equals(m);
        public override int GetHashCode() => m_Mask;
        public override string ToString() => m_Mask.ToString();
    }
}
