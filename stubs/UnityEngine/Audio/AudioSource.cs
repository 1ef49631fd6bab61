// Stand-in for the Unity engine: AudioSource, AudioClip and AudioListener as holders of their settings and play state (timed on Time.unscaledTime); no sound is made.
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Seconds; settable in the stand-in since no sound data exists.</summary>
        public float length { get; set; } = 1f;
    }

    public class AudioBehaviour : Behaviour
    {
    }

    /// <summary>
    /// Unity's Pause, UnPause, PlayOneShot and PlayDelayed are absent here, so nothing ever sets
    /// paused to true.
    /// </summary>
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
        public bool playOnAwake { get; set; } = true;

        private static float Now => Time.unscaledTime;
        /// <summary>
        /// The sign of pitch is dropped, so a negative pitch plays forward here, not backward as in
        /// Unity, and a zero pitch is clamped to 1e-6.
        /// </summary>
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

        private void OnEnable()
        {
            if (playOnAwake && clipValue != null) Play();
        }

        private void OnDisable()
        {
            Stop();
        }

        public void Play() => PlayAt(Now, playing && !paused ? 0f : pausedTime);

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
    }

    public class AudioListener : AudioBehaviour
    {
    }
}
