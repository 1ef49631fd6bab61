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

        public bool Any(int id) =>
            Colors.ContainsKey(id) || Floats.ContainsKey(id) || Ints.ContainsKey(id) || Vectors.ContainsKey(id) || Textures.ContainsKey(id);

        public bool IsEmpty =>
            Colors.Count + Floats.Count + Ints.Count + Vectors.Count + Textures.Count == 0;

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

        public int GetInt(int id)
        {
            if (Ints.TryGetValue(id, out int i)) return i;
            if (Floats.TryGetValue(id, out float f)) return (int)f;
            return 0;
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

        public Vector2 mainTextureOffset
        {
            get => GetTextureOffset(MainTexId);
            set => SetTextureOffset(MainTexId, value);
        }

        public Vector2 mainTextureScale
        {
            get => GetTextureScale(MainTexId);
            set => SetTextureScale(MainTexId, value);
        }

        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);

        /// <summary>True for the properties that were given a value (no shader source exists to list them).</summary>
        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
        public bool HasProperty(int nameID) => values.Any(nameID) || offsets.ContainsKey(nameID) || scales.ContainsKey(nameID);
        public bool HasColor(string name) => HasColor(Shader.PropertyToID(name));
        public bool HasColor(int nameID) => values.Colors.ContainsKey(nameID) || values.Vectors.ContainsKey(nameID);

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) { values.Vectors.Remove(nameID); values.Colors[nameID] = value; }
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => values.GetColor(nameID);

        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) { values.Ints.Remove(nameID); values.Floats[nameID] = value; }
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => values.GetFloat(nameID);

        public void SetInt(string name, int value) => SetInt(Shader.PropertyToID(name), value);
        public void SetInt(int nameID, int value) { values.Floats.Remove(nameID); values.Ints[nameID] = value; }
        public int GetInt(string name) => GetInt(Shader.PropertyToID(name));
        public int GetInt(int nameID) => values.GetInt(nameID);

        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) { values.Colors.Remove(nameID); values.Vectors[nameID] = value; }
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => values.GetVector(nameID);

        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => values.Textures[nameID] = value;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => values.Textures.TryGetValue(nameID, out Texture t) ? t : null;

        public void SetTextureOffset(string name, Vector2 value) => SetTextureOffset(Shader.PropertyToID(name), value);
        public void SetTextureOffset(int nameID, Vector2 value) => offsets[nameID] = value;
        public Vector2 GetTextureOffset(string name) => GetTextureOffset(Shader.PropertyToID(name));
        public Vector2 GetTextureOffset(int nameID) => offsets.TryGetValue(nameID, out Vector2 v) ? v : Vector2.zero;
        public void SetTextureScale(string name, Vector2 value) => SetTextureScale(Shader.PropertyToID(name), value);
        public void SetTextureScale(int nameID, Vector2 value) => scales[nameID] = value;
        public Vector2 GetTextureScale(string name) => GetTextureScale(Shader.PropertyToID(name));
        public Vector2 GetTextureScale(int nameID) => scales.TryGetValue(nameID, out Vector2 v) ? v : Vector2.one;

    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly ShaderValues values = new ShaderValues();

        public bool isEmpty => values.IsEmpty;
        public void Clear() => values.Clear();

        public bool HasProperty(string name) => values.Any(Shader.PropertyToID(name));
        public bool HasProperty(int nameID) => values.Any(nameID);
        public bool HasColor(string name) => HasColor(Shader.PropertyToID(name));
        public bool HasColor(int nameID) => values.Colors.ContainsKey(nameID) || values.Vectors.ContainsKey(nameID);

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) { values.Vectors.Remove(nameID); values.Colors[nameID] = value; }
        public Color GetColor(string name) => values.GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => values.GetColor(nameID);
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) { values.Ints.Remove(nameID); values.Floats[nameID] = value; }
        public float GetFloat(string name) => values.GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => values.GetFloat(nameID);
        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) { values.Colors.Remove(nameID); values.Vectors[nameID] = value; }
        public Vector4 GetVector(string name) => values.GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => values.GetVector(nameID);
    }
}
