// Stand-in for the Unity engine: UnityEngine.Audio mixers as holders of their exposed float values and groups; no sound is mixed.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();

        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        public bool SetFloat(string name, float value)
        {
            floats[name] = value;
            return true;
        }

        /// <summary>The value last set (0, i.e. 0 dB, before any).</summary>
        public bool GetFloat(string name, out float value)
        {
            floats.TryGetValue(name, out value);
            return true;
        }

        public bool ClearFloat(string name)
        {
            floats.Remove(name);
            return true;
        }

        /// <summary>The groups whose path contains subPath; a group of that path is made on first request.</summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            var found = new List<AudioMixerGroup>();
            foreach (AudioMixerGroup g in groups)
            {
                if (string.IsNullOrEmpty(subPath) || (g.name != null && g.name.Contains(subPath))) found.Add(g);
            }
            if (found.Count == 0 && !string.IsNullOrEmpty(subPath))
            {
                var made = new AudioMixerGroup { name = subPath, audioMixer = this };
                groups.Add(made);
                found.Add(made);
            }
            return found.ToArray();
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }
}
