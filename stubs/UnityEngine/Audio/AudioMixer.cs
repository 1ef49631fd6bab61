// Stand-in for the Unity engine: UnityEngine.Audio mixers as holders of their exposed float values, groups and snapshots; no sound is mixed.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public enum AudioMixerUpdateMode
    {
        Normal = 0,
        UnscaledTime = 1
    }

    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        private readonly List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();

        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public AudioMixerUpdateMode updateMode { get; set; }

        /// <summary>Stand-in only: the snapshot last transitioned to.</summary>
        public AudioMixerSnapshot currentSnapshot { get; internal set; }

        public bool SetFloat(string name, float value)
        {
            floats[name] = value;
            return true;
        }

        /// <summary>The value last set (0 dB, i.e. 0, before any).</summary>
        public bool GetFloat(string name, out float value)
        {
            floats.TryGetValue(name, out value);
            return true;
        }

        public bool ClearFloat(string name) => floats.Remove(name) || true;

        /// <summary>Stand-in only: the groups FindMatchingGroups searches; groups are made on request.</summary>
        public AudioMixerGroup AddGroup(string path)
        {
            var g = new AudioMixerGroup { name = path, audioMixer = this };
            groups.Add(g);
            return g;
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath)
        {
            var found = new List<AudioMixerGroup>();
            foreach (AudioMixerGroup g in groups)
            {
                if (string.IsNullOrEmpty(subPath) || (g.name != null && g.name.Contains(subPath))) found.Add(g);
            }
            if (found.Count == 0 && !string.IsNullOrEmpty(subPath)) found.Add(AddGroup(subPath));
            return found.ToArray();
        }

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            foreach (AudioMixerSnapshot s in snapshots)
            {
                if (s.name == name) return s;
            }
            var made = new AudioMixerSnapshot { name = name, audioMixer = this };
            snapshots.Add(made);
            return made;
        }

        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            if (snapshots == null || snapshots.Length == 0) return;
            int best = 0;
            for (int i = 1; i < snapshots.Length && weights != null && i < weights.Length; i++)
            {
                if (weights[i] > weights[best]) best = i;
            }
            currentSnapshot = snapshots[best];
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; internal set; }
    }

    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }

        public void TransitionTo(float timeToReach)
        {
            if (audioMixer != null) audioMixer.currentSnapshot = this;
        }
    }
}
