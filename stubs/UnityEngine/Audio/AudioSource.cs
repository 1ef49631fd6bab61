// Stand-in for the Unity engine: AudioSource, AudioClip and AudioListener as holders of their settings and play state (timed on Time.unscaledTime); no sound is made.
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
        Custom = 2
    }

    public enum AudioVelocityUpdateMode
    {
        Auto = 0,
        Fixed = 1,
        Dynamic = 2
    }

    public enum AudioDataLoadState
    {
        Unloaded = 0,
        Loading = 1,
        Loaded = 2,
        Failed = 3
    }

    public class AudioClip : Object
    {
        /// <summary>Seconds; settable in the stand-in since no sound data exists.</summary>
        public float length { get; set; } = 1f;
        public int frequency { get; set; } = 44100;
        public int channels { get; set; } = 2;
        public int samples => Mathf.RoundToInt(length * frequency);
        public bool preloadAudioData { get; set; } = true;
        public bool loadInBackground { get; set; }
        public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;
        public bool GetData(float[] data, int offsetSamples) => true;
        public bool SetData(float[] data, int offsetSamples) => true;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, channels = channels, frequency = frequency, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
    }

    public class AudioBehaviour : Behaviour
    {
    }

    public class AudioSource : AudioBehaviour
    {
        private bool playing;
        private bool paused;
        private float startAt;     // unscaled time at which clip time 0 was (or will be) reached
        private float pausedTime;  // clip time held while paused or stopped
        private AudioClip clipValue;

        public AudioClip clip
        {
            get => clipValue;
            set
            {
                if (!ReferenceEquals(clipValue, value)) Stop();
                clipValue = value;
            }
        }

        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public int priority { get; set; } = 128;
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public float reverbZoneMix { get; set; } = 1f;
        public AudioRolloffMode rolloffMode { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool ignoreListenerPause { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        /// <summary>Stand-in only: how many PlayOneShot calls were made, and the last clip given.</summary>
        public int oneShotCount { get; private set; }
        public AudioClip lastOneShotClip { get; private set; }

        private static float Now => Time.unscaledTime;
        private float Rate => Mathf.Abs(pitch) > 1e-6f ? Mathf.Abs(pitch) : 1e-6f;

        private float ClipTime()
        {
            if (!playing || paused) return pausedTime;
            float t = (Now - startAt) * Rate;
            if (t < 0f) return 0f;
            if (loop && clipValue != null && clipValue.length > 0f) t %= clipValue.length;
            return t;
        }

        private void Refresh()
        {
            if (playing && !paused && !loop && clipValue != null && (Now - startAt) * Rate >= clipValue.length)
            {
                playing = false;
                pausedTime = 0f;
            }
        }

        public bool isPlaying
        {
            get
            {
                Refresh();
                return playing && !paused && clipValue != null && Now >= startAt;
            }
        }

        public bool isVirtual => false;

        /// <summary>Playback position in seconds.</summary>
        public float time
        {
            get
            {
                Refresh();
                return ClipTime();
            }
            set
            {
                float t = Mathf.Max(0f, value);
                if (playing && !paused) startAt = Now - t / Rate;
                else pausedTime = t;
            }
        }

        public int timeSamples
        {
            get => clipValue != null ? Mathf.RoundToInt(time * clipValue.frequency) : 0;
            set => time = clipValue != null && clipValue.frequency > 0 ? (float)value / clipValue.frequency : 0f;
        }

        private void OnEnable()
        {
            if (playOnAwake && clipValue != null) Play();
        }

        private void OnDisable()
        {
            Stop();
        }

        public void Play() => PlayAt(Now, playing && !paused ? 0f : pausedTime);

        public void Play(ulong delay) => PlayDelayed(delay / 44100f);

        public void PlayDelayed(float delay) => PlayAt(Now + Mathf.Max(0f, delay), playing && !paused ? 0f : pausedTime);

        public void PlayScheduled(double time) => PlayAt((float)time, 0f);

        private void PlayAt(float at, float pausedOffset)
        {
            if (clipValue == null) return;
            paused = false;
            playing = true;
            startAt = at - pausedOffset / Rate;
            pausedTime = 0f;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
            pausedTime = 0f;
        }

        public void Pause()
        {
            if (!playing || paused) return;
            pausedTime = ClipTime();
            paused = true;
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            startAt = Now - pausedTime / Rate;
        }

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            oneShotCount++;
            lastOneShotClip = clip;
        }

        public void SetScheduledStartTime(double time) => startAt = (float)time;
        public void SetScheduledEndTime(double time) { }

        /// <summary>Makes a temporary object at the point that holds a source for the clip, destroyed after the clip's length.</summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => PlayClipAtPoint(clip, position, 1f);

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.spatialBlend = 1f;
            source.volume = volume;
            source.Play();
            Object.Destroy(go, clip != null ? clip.length : 0f);
        }
    }

    public class AudioListener : AudioBehaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }

        internal static void ResetStatics()
        {
            volume = 1f;
            pause = false;
        }
    }

    public class AudioReverbZone : Behaviour
    {
        public float minDistance { get; set; } = 10f;
        public float maxDistance { get; set; } = 15f;
    }
}
