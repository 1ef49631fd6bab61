// Stand-in for the Unity engine: PlayerPrefs, a dictionary in memory written as JSON under Application.persistentDataPath on Save.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "PlayerPrefs.json";
        private static Dictionary<string, object> values;

        /// <summary>Stand-in only: the file Save writes and the first access after Reset reads.</summary>
        public static string FilePath => Path.Combine(Engine.PersistentDataPath, FileName);

        internal static void Reset() => values = null;

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    // The path is read first: setting the default folder resets these values.
                    string path = FilePath;
                    values = new Dictionary<string, object>();
                    Load(path);
                }
                return values;
            }
        }

        private static void Load(string path)
        {
            if (!File.Exists(path))
            {
                return;
            }
            try
            {
                using JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path));
                foreach (JsonProperty section in doc.RootElement.EnumerateObject())
                {
                    foreach (JsonProperty p in section.Value.EnumerateObject())
                    {
                        switch (section.Name)
                        {
                            case "ints":
                                values[p.Name] = p.Value.GetInt32();
                                break;
                            case "floats":
                                values[p.Name] = p.Value.ValueKind == JsonValueKind.String ? float.Parse(p.Value.GetString(), System.Globalization.CultureInfo.InvariantCulture) : p.Value.GetSingle();
                                break;
                            case "strings":
                                values[p.Name] = p.Value.GetString();
                                break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs: could not read " + path + ": " + e.Message);
            }
        }

        public static void Save()
        {
            var ints = new SortedDictionary<string, int>();
            var floats = new SortedDictionary<string, float>();
            var strings = new SortedDictionary<string, string>();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                switch (kv.Value)
                {
                    case int i:
                        ints[kv.Key] = i;
                        break;
                    case float f:
                        floats[kv.Key] = f;
                        break;
                    case string s:
                        strings[kv.Key] = s;
                        break;
                }
            }
            Directory.CreateDirectory(Engine.PersistentDataPath);
            string json = JsonSerializer.Serialize(new { ints, floats, strings }, new JsonSerializerOptions { WriteIndented = true, NumberHandling = System.Text.Json.Serialization.JsonNumberHandling.AllowNamedFloatingPointLiterals });
            File.WriteAllText(FilePath, json);
        }

        private static T Get<T>(string key, T defaultValue) => Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue;

        public static int GetInt(string key) => Get(key, 0);

        public static float GetFloat(string key) => Get(key, 0f);

        public static string GetString(string key) => Get(key, "");

        public static string GetString(string key, string defaultValue) => Get(key, defaultValue);

        public static void SetInt(string key, int value) => Values[key] = value;

        public static void SetFloat(string key, float value) => Values[key] = value;

        public static void SetString(string key, string value) => Values[key] = value ?? "";

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key) => Values.Remove(key);

        public static void DeleteAll() => Values.Clear();
    }
}
