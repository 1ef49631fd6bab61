// Stand-in for the Unity engine: Material, MaterialPropertyBlock and Shader as holders of named shader values; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Named values by property id, shared by Material and MaterialPropertyBlock.</summary>
    internal sealed class ShaderValues
    {
        public readonly Dictionary<int, Color> Colors = new Dictionary<int, Color>();
        public readonly Dictionary<int, float> Floats = new Dictionary<int, float>();
        public readonly Dictionary<int, int> Ints = new Dictionary<int, int>();
        public readonly Dictionary<int, Vector4> Vectors = new Dictionary<int, Vector4>();
        public readonly Dictionary<int, Texture> Textures = new Dictionary<int, Texture>();

        public void CopyFrom(ShaderValues o)
        {
            Clear();
            foreach (var kv in o.Colors) Colors[kv.Key] = kv.Value;
            foreach (var kv in o.Floats) Floats[kv.Key] = kv.Value;
            foreach (var kv in o.Ints) Ints[kv.Key] = kv.Value;
            foreach (var kv in o.Vectors) Vectors[kv.Key] = kv.Value;
            foreach (var kv in o.Textures) Textures[kv.Key] = kv.Value;
        }

        public void Clear()
        {
            Colors.Clear();
            Floats.Clear();
            Ints.Clear();
            Vectors.Clear();
            Textures.Clear();
        }

        public Color GetColor(int id)
        {
            if (Colors.TryGetValue(id, out Color c)) return c;
            if (Vectors.TryGetValue(id, out Vector4 v)) return new Color(v.x, v.y, v.z, v.w);
            return default;
        }

        public float GetFloat(int id)
        {
            if (Floats.TryGetValue(id, out float f)) return f;
            if (Ints.TryGetValue(id, out int i)) return i;
            return 0f;
        }

        public Vector4 GetVector(int id)
        {
            if (Vectors.TryGetValue(id, out Vector4 v)) return v;
            if (Colors.TryGetValue(id, out Color c)) return new Vector4(c.r, c.g, c.b, c.a);
            return default;
        }
    }

    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> shaders = new Dictionary<string, Shader>();

        /// <summary>A fixed hash of the name (FNV-1a), the same in every run whatever the order of calls.</summary>
        public static int PropertyToID(string name)
        {
            // Unity hands out property IDs per session rather than hashing, so the numbers here
            // need not match Unity's.
            uint h = 2166136261u;
            foreach (char c in name ?? "")
            {
                h ^= c;
                h *= 16777619u;
            }
            return (int)h;
        }

        /// <summary>Any name finds a shader (one object per name): no shader files exist here.</summary>
        public static Shader Find(string name)
        {
            // Unity returns null when no shader has the name; here only a null or empty name gives
            // null.
            if (string.IsNullOrEmpty(name)) return null;
            lock (shaders)
            {
                if (!shaders.TryGetValue(name, out Shader s) || s == null)
                {
                    s = new Shader { name = name };
                    shaders[name] = s;
                }
                return s;
            }
        }
    }

    public class Material : Object
    {
        private static readonly int ColorId = Shader.PropertyToID("_Color");
        private static readonly int MainTexId = Shader.PropertyToID("_MainTex");

        private ShaderValues valueStore = new ShaderValues();
        private Material valueStoreOwner;
        private readonly Dictionary<int, Vector2> offsets = new Dictionary<int, Vector2>();
        private readonly Dictionary<int, Vector2> scales = new Dictionary<int, Vector2>();
        private readonly HashSet<string> keywords = new HashSet<string>();

        /// <summary>The renderer that made this material as its own instance (Renderer.material).</summary>
        internal Renderer instanceOwner;

        /// <summary>This material's values; a copy made by Instantiate gets its own on first use.</summary>
        internal ShaderValues values
        {
            get
            {
                if (!ReferenceEquals(valueStoreOwner, this))
                {
                    if (valueStoreOwner != null || valueStore == null)
                    {
                        var own = new ShaderValues();
                        if (valueStore != null) own.CopyFrom(valueStore);
                        valueStore = own;
                    }
                    valueStoreOwner = this;
                }
                return valueStore;
            }
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            shader = source.shader;
            values.CopyFrom(source.values);
            foreach (var kv in source.offsets) offsets[kv.Key] = kv.Value;
            foreach (var kv in source.scales) scales[kv.Key] = kv.Value;
            foreach (string k in source.keywords) keywords.Add(k);
        }

        public Shader shader { get; set; }

        public Color color
        {
            get => GetColor(ColorId);
            set => SetColor(ColorId, value);
        }

        public Texture mainTexture
        {
            get => GetTexture(MainTexId);
            set => SetTexture(MainTexId, value);
        }

        public Vector2 mainTextureScale
        {
            get => GetTextureScale(MainTexId);
            set => SetTextureScale(MainTexId, value);
        }
        /// <summary>
        /// True only for ids set on this material, whereas Unity also answers true for colour
        /// properties declared by the shader.
        /// </summary>
        public bool HasColor(int nameID) => values.Colors.ContainsKey(nameID) || values.Vectors.ContainsKey(nameID);
        public void SetColor(int nameID, Color value) { values.Vectors.Remove(nameID); values.Colors[nameID] = value; }
        public Color GetColor(int nameID) => values.GetColor(nameID);

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) { values.Ints.Remove(nameID); values.Floats[nameID] = value; }
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => values.GetFloat(nameID);
        public void SetVector(int nameID, Vector4 value) { values.Colors.Remove(nameID); values.Vectors[nameID] = value; }
        public Vector4 GetVector(int nameID) => values.GetVector(nameID);
        public void SetTexture(int nameID, Texture value) => values.Textures[nameID] = value;
        public Texture GetTexture(int nameID) => values.Textures.TryGetValue(nameID, out Texture t) ? t : null;
        public void SetTextureOffset(int nameID, Vector2 value) => offsets[nameID] = value;
        public void SetTextureScale(int nameID, Vector2 value) => scales[nameID] = value;
        public Vector2 GetTextureScale(int nameID) => scales.TryGetValue(nameID, out Vector2 v) ? v : Vector2.one;
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly ShaderValues values = new ShaderValues();
        public void Clear() => values.Clear();
        public bool HasColor(int nameID) => values.Colors.ContainsKey(nameID) || values.Vectors.ContainsKey(nameID);
        public void SetColor(int nameID, Color value) { values.Vectors.Remove(nameID); values.Colors[nameID] = value; }
        public Color GetColor(int nameID) => values.GetColor(nameID);
    }
}
