// Stand-in for UnityEngine (Unity engine): rendering assets (meshes, sprites, textures,
// materials, shaders) and Graphics.Blit. They keep their values; nothing is drawn.
using System.Collections.Generic;
using System.Collections.Immutable;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] vertexArray = new Vector3[0];
        int[] triangleArray = new int[0];
        Vector2[] uvArray = new Vector2[0];

        public Vector3[] vertices { get => (Vector3[])vertexArray.Clone(); set => vertexArray = (Vector3[])(value ?? new Vector3[0]).Clone(); }
        public int[] triangles { get => (int[])triangleArray.Clone(); set => triangleArray = (int[])(value ?? new int[0]).Clone(); }
        public Vector2[] uv { get => (Vector2[])uvArray.Clone(); set => uvArray = (Vector2[])(value ?? new Vector2[0]).Clone(); }
    }

    public class Sprite : Object { }

    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] pixels;

        Texture2D() { }
        /// <summary>
        /// mipChain is ignored in this stub, unlike Unity, which gives the texture a mipmap chain
        /// when it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width; this.height = height; format = textureFormat;
            pixels = new Color[System.Math.Max(0, width * height)];
        }

        public TextureFormat format { get; private set; }

        public void SetPixel(int x, int y, Color color)
        {
            if (pixels != null && x >= 0 && y >= 0 && x < width && y < height) pixels[y * width + x] = color;
        }

        /// <summary>
        /// Apply does nothing in this stub, unlike Unity, which uploads the pixels set so far to
        /// the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
    }

    public class RenderTexture : Texture
    {
        RenderTexture() { }
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width; this.height = height; this.depth = depth; this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
    }

    public enum TextureFormat
    {
        Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12,
        RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20,
        YUY2 = 21, RGB9e5Float = 22, BC6H = 24, BC7 = 25, BC4 = 26, BC5 = 27, DXT1Crunched = 28, DXT5Crunched = 29,
        PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34,
        EAC_R = 41, EAC_R_SIGNED = 42, EAC_RG = 43, EAC_RG_SIGNED = 44, ETC2_RGB = 45, ETC2_RGBA1 = 46, ETC2_RGBA8 = 47,
        ASTC_4x4 = 48, ASTC_5x5 = 49, ASTC_6x6 = 50, ASTC_8x8 = 51, ASTC_10x10 = 52, ASTC_12x12 = 53,
        RG16 = 62, R8 = 63, ETC_RGB4Crunched = 64, ETC2_RGBA8Crunched = 65,
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7,
        ARGB2101010 = 8, DefaultHDR = 9, ARGB64 = 10, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15,
        R8 = 16, ARGBInt = 17, RGInt = 18, RInt = 19, BGRA32 = 20, RGB111110Float = 22, RG32 = 23, RGBAUShort = 24,
        RG16 = 25, BGRA10101010_XR = 26, BGR101010_XR = 27, R16 = 28,
    }

    public class Shader : Object
    {
        Shader() { }
    }

    public class Material : Object
    {
        // Replaced on every write, so a copied material never shares changes with its original.
        ImmutableDictionary<string, object> values = ImmutableDictionary<string, object>.Empty;

        Material() { }
        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }
        public Color color { get => HasProperty("_Color") ? GetColor("_Color") : Color.white; set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        /// <summary>
        /// True here only for names written through this stub's setters, unlike Unity, which
        /// answers from the properties that the material's shader declares.
        /// </summary>
        public bool HasProperty(string name) => values != null && name != null && values.ContainsKey(name);
        public void SetFloat(string name, float value) => Set(name, value);
        public void SetColor(string name, Color value) => Set(name, value);
        public Color GetColor(string name) => Get<Color>(name);
        public void SetTexture(string name, Texture value) => Set(name, value);
        public Texture GetTexture(string name) => Get<Texture>(name);

        void Set(string name, object value) => values = (values ?? ImmutableDictionary<string, object>.Empty).SetItem(name, value);
        T Get<T>(string name) => HasProperty(name) && values[name] is T v ? v : default;
    }

    public static class Graphics
    {
        /// <summary>
        /// Both Blit overloads leave dest untouched in this stub, unlike Unity, which draws source
        /// into dest, through the material's shader when one is given.
        /// </summary>
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
    }
}
