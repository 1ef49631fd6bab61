// Stand-in for the Unity engine: ParticleSystem as a holder of its module settings and play state (timed on Time.time); no particle is simulated.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public enum ParticleSystemCurveMode
    {
        Constant = 0,
        Curve = 1,
        TwoCurves = 2,
        TwoConstants = 3
    }

    public enum ParticleSystemGradientMode
    {
        Color = 0,
        Gradient = 1,
        TwoColors = 2,
        TwoGradients = 3,
        RandomColor = 4
    }

    public class ParticleSystem : Component
    {
        private readonly Settings s = new Settings();
        private bool playing;
        private bool paused;
        private bool emitting;
        private float startTime;
        private float stopTime;
        private float pausedAt;
        private int emitted;

        /// <summary>The values the modules read and write; modules are views of it, as in Unity.</summary>
        internal sealed class Settings
        {
            public float duration = 5f;
            public bool loop = true;
            public bool playOnAwake = true;
            public MinMaxCurve startLifetime = 5f;
            public MinMaxGradient startColor = Color.white;
            public float simulationSpeed = 1f;
            public bool useUnscaledTime;
        }

        public MainModule main => new MainModule(s);

        private float Now => s.useUnscaledTime ? Time.unscaledTime : Time.time;

        private bool Finished()
        {
            if (!playing || paused) return false;
            // Reads only the constant maximum lifetime, so a curve lifetime is not followed,
            // whereas Unity ends play when the last live particle dies.
            float lifetime = s.startLifetime.constantMax;
            if (!emitting) return (Now - stopTime) * s.simulationSpeed > lifetime;
            if (s.loop) return false;
            return (Now - startTime) * s.simulationSpeed > s.duration + lifetime;
        }

        private void Refresh()
        {
            if (Finished())
            {
                playing = false;
                emitting = false;
                emitted = 0;
            }
        }

        public bool isPlaying { get { Refresh(); return playing && !paused; } }

        private void OnEnable()
        {
            if (s.playOnAwake && !playing) Play(false);
        }

        private void OnDisable()
        {
            playing = false;
            emitting = false;
            emitted = 0;
        }

        private IEnumerable<ParticleSystem> Targets(bool withChildren)
        {
            if (!withChildren) return new[] { this };
            return GetComponentsInChildren<ParticleSystem>(true);
        }

        public void Play() => Play(true);

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem p in Targets(withChildren))
            {
                if (p.paused)
                {
                    p.startTime += p.Now - p.pausedAt;
                    p.stopTime += p.Now - p.pausedAt;
                    p.paused = false;
                    continue;
                }
                if (p.playing && p.emitting && !p.Finished()) continue;
                p.playing = true;
                p.emitting = true;
                p.startTime = p.Now;
            }
        }

        public void Stop() => Stop(true, ParticleSystemStopBehavior.StopEmitting);

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem p in Targets(withChildren))
            {
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear || !p.playing)
                {
                    p.playing = false;
                    p.emitted = 0;
                }
                else
                {
                    // Stays alive while its last particles fade out.
                    p.stopTime = p.Now;
                }
                p.emitting = false;
                p.paused = false;
            }
        }

        /// <summary>
        /// Does nothing, whereas Unity frees the memory it set aside for particle buffers.
        /// </summary>
        public static void ResetPreMappedBufferMemory() { }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant)
            {
                mode = ParticleSystemCurveMode.Constant;
                constantMin = constant;
                constantMax = constant;
                curveMultiplier = 1f;
                curveMin = null;
                curveMax = null;
            }

            public ParticleSystemCurveMode mode { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float curveMultiplier { get; set; }
            public AnimationCurve curveMin { get; set; }
            public AnimationCurve curveMax { get; set; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color)
            {
                mode = ParticleSystemGradientMode.Color;
                colorMin = color;
                colorMax = color;
                gradientMin = null;
                gradientMax = null;
            }

            public MinMaxGradient(Color min, Color max)
            {
                mode = ParticleSystemGradientMode.TwoColors;
                colorMin = min;
                colorMax = max;
                gradientMin = null;
                gradientMax = null;
            }

            public MinMaxGradient(Gradient gradient)
            {
                mode = ParticleSystemGradientMode.Gradient;
                colorMin = default;
                colorMax = default;
                gradientMin = null;
                gradientMax = gradient;
            }

            public ParticleSystemGradientMode mode { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Gradient gradientMin { get; set; }
            public Gradient gradientMax { get; set; }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        /// <summary>
        /// Offers only duration and startColor; loop, playOnAwake, startLifetime and
        /// simulationSpeed are held in Settings but cannot be set through it, unlike Unity's main
        /// module.
        /// </summary>
        public struct MainModule
        {
            private readonly Settings s;
            internal MainModule(Settings s) { this.s = s; }

            public float duration { get => s.duration; set => s.duration = value; }
            public MinMaxGradient startColor { get => s.startColor; set => s.startColor = value; }
        }
    }
}
