// Stand-in for the Unity engine: Resources, loading ScriptableObject assets from JSON files under <output>/Resources (one object per path).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        private static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".csv", ".xml", ".html", ".htm", ".yaml", ".md" };

        /// <summary>Stand-in only: the folder the assets are read from (AppContext.BaseDirectory/Resources).</summary>
        public static string RootFolder => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// Engine.Reset: assets stay the same objects (game statics may hold them, as assets outlive scenes in Unity),
        /// and each ScriptableObject asset is put back to the values of its file.
        /// </summary>
        internal static void Reset()
        {
            foreach (KeyValuePair<string, Object> entry in cache.ToArray())
            {
                if (!(entry.Value is ScriptableObject asset) || !asset)
                {
                    cache.Remove(entry.Key);
                    continue;
                }
                string file = Path.Combine(RootFolder, entry.Key + ".json");
                if (!File.Exists(file))
                {
                    continue;
                }
                object fresh = SerializedFields.CreateInstance(asset.GetType());
                SerializedFields.FillDefaults(fresh);
                Cloner.CopyFields(fresh, asset, asset.GetType(), new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
                JsonUtility.Overwrite(doc.RootElement, asset);
            }
        }

        internal static bool IsAsset(Object obj) => cache.ContainsValue(obj);

        internal static Object FindCached(int instanceId) => cache.Values.FirstOrDefault(o => o && o.GetInstanceID() == instanceId);

        private static string Normalize(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Normalize(path);
            Type type = systemTypeInstance ?? typeof(Object);
            string file = Path.Combine(RootFolder, path + ".json");
            bool wantsText = type.IsAssignableFrom(typeof(TextAsset));

            if (cache.TryGetValue(path, out Object cached) && cached)
            {
                if (type.IsInstanceOfType(cached))
                {
                    return cached;
                }
                if (!wantsText)
                {
                    return null;
                }
            }
            // In this stub a .json file is read as a ScriptableObject unless exactly TextAsset is
            // asked for, and it is read as text only if that fails; Unity imports .json files as
            // TextAssets.
            if (File.Exists(file) && (type != typeof(TextAsset)))
            {
                Object asset = LoadJsonAsset(path, file, type);
                if (asset != null || !wantsText)
                {
                    return asset;
                }
            }
            if (wantsText)
            {
                return LoadText(path);
            }
            return null;
        }

        private static Object LoadText(string path)
        {
            string key = path + "|text";
            if (cache.TryGetValue(key, out Object cached) && cached)
            {
                return cached;
            }
            foreach (string extension in textExtensions)
            {
                string file = Path.Combine(RootFolder, path + extension);
                if (File.Exists(file))
                {
                    var text = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
                    cache[key] = text;
                    return text;
                }
            }
            return null;
        }

        private static Object LoadJsonAsset(string path, string file, Type requested)
        {
            using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip });
            JsonElement root = doc.RootElement;
            Type concrete = requested;
            if (root.ValueKind == JsonValueKind.Object && root.TryGetProperty("$type", out JsonElement typeName) && typeName.ValueKind == JsonValueKind.String)
            {
                concrete = Engine.FindType(typeName.GetString());
                if (concrete == null)
                {
                    Debug.LogWarning("Resources: type '" + typeName.GetString() + "' named in " + path + " was not found");
                    return null;
                }
            }
            if (concrete.IsAbstract || !typeof(ScriptableObject).IsAssignableFrom(concrete) || !requested.IsAssignableFrom(concrete))
            {
                return null;
            }
            ScriptableObject asset = ScriptableObject.CreateRaw(concrete);
            asset.name = Path.GetFileName(path);
            cache[path] = asset;
            JsonUtility.Overwrite(root, asset);
            Engine.AwakeScriptable(asset);
            return asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();

        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            path = Normalize(path);
            var results = new List<Object>();
            string folder = Path.Combine(RootFolder, path);
            if (Directory.Exists(folder))
            {
                var assetPaths = new SortedSet<string>(StringComparer.Ordinal);
                foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    string relative = Path.GetRelativePath(RootFolder, file).Replace('\\', '/');
                    string extension = Path.GetExtension(relative);
                    if (extension == ".json" || textExtensions.Contains(extension))
                    {
                        assetPaths.Add(relative.Substring(0, relative.Length - extension.Length));
                    }
                }
                foreach (string assetPath in assetPaths)
                {
                    Object asset = Load(assetPath, systemTypeInstance);
                    if (asset != null)
                    {
                        results.Add(asset);
                    }
                }
            }
            else
            {
                Object single = Load(path, systemTypeInstance);
                if (single != null)
                {
                    results.Add(single);
                }
            }
            return results.ToArray();
        }
    }
}
