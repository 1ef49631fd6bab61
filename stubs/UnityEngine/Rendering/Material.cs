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
        public readonly Dictionary<int, Matrix4x4> Matrices = new Dictionary<int, Matrix4x4>();
        public readonly Dictionary<int, float[]> FloatArrays = new Dictionary<int, float[]>();

        public void CopyFrom(ShaderValues o)
        {
            Clear();
            foreach (var kv in o.Colors) Colors[kv.Key] = kv.Value;
            foreach (var kv in o.Floats) Floats[kv.Key] = kv.Value;
            foreach (var kv in o.Ints) Ints[kv.Key] = kv.Value;
            foreach (var kv in o.Vectors) Vectors[kv.Key] = kv.Value;
            foreach (var kv in o.Textures) Textures[kv.Key] = kv.Value;
            foreach (var kv in o.Matrices) Matrices[kv.Key] = kv.Value;
            foreach (var kv in o.FloatArrays) FloatArrays[kv.Key] = (float[])kv.Value.Clone();
        }

        public void Clear()
        {
            Colors.Clear();
            Floats.Clear();
            Ints.Clear();
            Vectors.Clear();
            Textures.Clear();
            Matrices.Clear();
            FloatArrays.Clear();
        }

        public bool Any(int id) =>
            Colors.ContainsKey(id) || Floats.ContainsKey(id) || Ints.ContainsKey(id) || Vectors.ContainsKey(id) ||
            Textures.ContainsKey(id) || Matrices.ContainsKey(id) || FloatArrays.ContainsKey(id);

        public bool IsEmpty =>
            Colors.Count + Floats.Count + Ints.Count + Vectors.Count + Textures.Count + Matrices.Count + FloatArrays.Count == 0;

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

        public static int globalMaximumLOD { get; set; } = int.MaxValue;
        public int maximumLOD { get; set; } = int.MaxValue;
        public bool isSupported => true;
        public int renderQueue => 2000;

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

        private static readonly ShaderValues globals = new ShaderValues();
        public static void SetGlobalColor(string name, Color value) => globals.Colors[PropertyToID(name)] = value;
        public static void SetGlobalColor(int nameID, Color value) => globals.Colors[nameID] = value;
        public static Color GetGlobalColor(string name) => globals.GetColor(PropertyToID(name));
        public static Color GetGlobalColor(int nameID) => globals.GetColor(nameID);
        public static void SetGlobalFloat(string name, float value) => globals.Floats[PropertyToID(name)] = value;
        public static void SetGlobalFloat(int nameID, float value) => globals.Floats[nameID] = value;
        public static float GetGlobalFloat(string name) => globals.GetFloat(PropertyToID(name));
        public static float GetGlobalFloat(int nameID) => globals.GetFloat(nameID);
        public static void SetGlobalInt(string name, int value) => globals.Ints[PropertyToID(name)] = value;
        public static void SetGlobalInt(int nameID, int value) => globals.Ints[nameID] = value;
        public static void SetGlobalVector(string name, Vector4 value) => globals.Vectors[PropertyToID(name)] = value;
        public static void SetGlobalVector(int nameID, Vector4 value) => globals.Vectors[nameID] = value;
        public static void SetGlobalTexture(string name, Texture value) => globals.Textures[PropertyToID(name)] = value;
        public static void SetGlobalTexture(int nameID, Texture value) => globals.Textures[nameID] = value;
        public static void EnableKeyword(string keyword) { }
        public static void DisableKeyword(string keyword) { }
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
            renderQueue = source.renderQueue;
            enableInstancing = source.enableInstancing;
            values.CopyFrom(source.values);
            foreach (var kv in source.offsets) offsets[kv.Key] = kv.Value;
            foreach (var kv in source.scales) scales[kv.Key] = kv.Value;
            foreach (string k in source.keywords) keywords.Add(k);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public bool enableInstancing { get; set; }
        public bool doubleSidedGI { get; set; }
        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; }
        public int passCount => 1;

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

        public string[] shaderKeywords
        {
            get => new List<string>(keywords).ToArray();
            set
            {
                keywords.Clear();
                if (value != null) foreach (string k in value) keywords.Add(k);
            }
        }

        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void DisableKeyword(string keyword) => keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => keywords.Contains(keyword);

        /// <summary>True for the properties that were given a value (no shader source exists to list them).</summary>
        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
        public bool HasProperty(int nameID) => values.Any(nameID) || offsets.ContainsKey(nameID) || scales.ContainsKey(nameID);
        public bool HasColor(string name) => HasColor(Shader.PropertyToID(name));
        public bool HasColor(int nameID) => values.Colors.ContainsKey(nameID) || values.Vectors.ContainsKey(nameID);
        public bool HasFloat(string name) => HasFloat(Shader.PropertyToID(name));
        public bool HasFloat(int nameID) => values.Floats.ContainsKey(nameID) || values.Ints.ContainsKey(nameID);
        public bool HasInt(string name) => HasFloat(name);
        public bool HasInt(int nameID) => HasFloat(nameID);
        public bool HasVector(string name) => HasColor(name);
        public bool HasVector(int nameID) => HasColor(nameID);
        public bool HasTexture(string name) => HasTexture(Shader.PropertyToID(name));
        public bool HasTexture(int nameID) => values.Textures.ContainsKey(nameID);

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
        public void SetInteger(string name, int value) => SetInt(name, value);
        public void SetInteger(int nameID, int value) => SetInt(nameID, value);
        public int GetInteger(string name) => GetInt(name);
        public int GetInteger(int nameID) => GetInt(nameID);

        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) { values.Colors.Remove(nameID); values.Vectors[nameID] = value; }
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => values.GetVector(nameID);

        public void SetMatrix(string name, Matrix4x4 value) => values.Matrices[Shader.PropertyToID(name)] = value;
        public void SetMatrix(int nameID, Matrix4x4 value) => values.Matrices[nameID] = value;
        public Matrix4x4 GetMatrix(string name) => GetMatrix(Shader.PropertyToID(name));
        public Matrix4x4 GetMatrix(int nameID) => values.Matrices.TryGetValue(nameID, out Matrix4x4 m) ? m : Matrix4x4.identity;

        public void SetFloatArray(string name, float[] values) => SetFloatArray(Shader.PropertyToID(name), values);
        public void SetFloatArray(int nameID, float[] values) => this.values.FloatArrays[nameID] = (float[])values.Clone();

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

        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat == null) return;
            values.CopyFrom(mat.values);
            offsets.Clear();
            scales.Clear();
            foreach (var kv in mat.offsets) offsets[kv.Key] = kv.Value;
            foreach (var kv in mat.scales) scales[kv.Key] = kv.Value;
        }

        public void Lerp(Material start, Material end, float t)
        {
            foreach (var kv in start.values.Colors)
            {
                if (end.values.Colors.TryGetValue(kv.Key, out Color e)) values.Colors[kv.Key] = Color.Lerp(kv.Value, e, t);
            }
            foreach (var kv in start.values.Floats)
            {
                if (end.values.Floats.TryGetValue(kv.Key, out float e)) values.Floats[kv.Key] = Mathf.Lerp(kv.Value, e, t);
            }
        }

        public bool SetPass(int pass) => true;
    }

    [System.Flags]
    public enum MaterialGlobalIlluminationFlags
    {
        None = 0,
        RealtimeEmissive = 1,
        BakedEmissive = 2,
        EmissiveIsBlack = 4,
        AnyEmissive = 3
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
        public bool HasFloat(string name) => HasFloat(Shader.PropertyToID(name));
        public bool HasFloat(int nameID) => values.Floats.ContainsKey(nameID) || values.Ints.ContainsKey(nameID);
        public bool HasInt(string name) => HasFloat(name);
        public bool HasInt(int nameID) => HasFloat(nameID);
        public bool HasVector(string name) => HasColor(name);
        public bool HasVector(int nameID) => HasColor(nameID);
        public bool HasTexture(string name) => values.Textures.ContainsKey(Shader.PropertyToID(name));
        public bool HasTexture(int nameID) => values.Textures.ContainsKey(nameID);

        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) { values.Vectors.Remove(nameID); values.Colors[nameID] = value; }
        public Color GetColor(string name) => values.GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => values.GetColor(nameID);
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) { values.Ints.Remove(nameID); values.Floats[nameID] = value; }
        public float GetFloat(string name) => values.GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => values.GetFloat(nameID);
        public void SetInt(string name, int value) => SetInt(Shader.PropertyToID(name), value);
        public void SetInt(int nameID, int value) { values.Floats.Remove(nameID); values.Ints[nameID] = value; }
        public int GetInt(string name) => values.GetInt(Shader.PropertyToID(name));
        public int GetInt(int nameID) => values.GetInt(nameID);
        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) { values.Colors.Remove(nameID); values.Vectors[nameID] = value; }
        public Vector4 GetVector(string name) => values.GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => values.GetVector(nameID);
        public void SetTexture(string name, Texture value) => values.Textures[Shader.PropertyToID(name)] = value;
        public void SetTexture(int nameID, Texture value) => values.Textures[nameID] = value;
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => values.Textures.TryGetValue(nameID, out Texture t) ? t : null;
        public void SetMatrix(string name, Matrix4x4 value) => values.Matrices[Shader.PropertyToID(name)] = value;
        public void SetMatrix(int nameID, Matrix4x4 value) => values.Matrices[nameID] = value;
        public void SetFloatArray(string name, float[] values) => this.values.FloatArrays[Shader.PropertyToID(name)] = (float[])values.Clone();
        public void SetFloatArray(int nameID, float[] values) => this.values.FloatArrays[nameID] = (float[])values.Clone();
    }
}
