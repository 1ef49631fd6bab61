/*
 * Stores option settings as JSON in PlayerPrefs under a single key. The instance is loaded lazily
 * on first access, and every setter writes the whole object back at once.
 */
using UnityEngine;

[System.Serializable]
public class OptionSettings
{
    const string Key = "OptionSettings";
    [SerializeField] private bool scanlines;
    
    public static bool Scanlines
    {
        get => Instance.scanlines;
        set
        {
            Instance.scanlines = value;
            Save();
        }
    }

    static OptionSettings instance;
    static OptionSettings Instance
    {
        get
        {
            if (instance != null) return instance;
            // Falls back to defaults when nothing has been saved yet.
            instance = PlayerPrefs.HasKey(Key) ? JsonUtility.FromJson<OptionSettings>(PlayerPrefs.GetString(Key)) : new OptionSettings();
            return instance;
        }
    }
    
    public static void Save()
    {
        PlayerPrefs.SetString(Key, JsonUtility.ToJson(Instance));
    }
}
