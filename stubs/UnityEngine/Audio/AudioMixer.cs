// Stand-in for the Unity engine: UnityEngine.Audio mixers as holders of their exposed float values and groups; no sound is mixed.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();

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
    }
}
