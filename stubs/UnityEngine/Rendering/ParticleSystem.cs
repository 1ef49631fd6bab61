// Stand-in for the Unity engine: ParticleSystem as a holder of its module settings and play state (timed on Time.time); no particle is simulated.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear = 0,
        StopEmitting = 1
    }

    public enum ParticleSystemStopAction
    {
        None = 0,
        Disable = 1,
        Destroy = 2,
        Callback = 3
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

    public class ParticleSystemRenderer : Renderer
    {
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
            public MinMaxCurve startSpeed = 5f;
            public MinMaxCurve startSize = 1f;
            public MinMaxGradient startColor = Color.white;
            public float simulationSpeed = 1f;
            public bool useUnscaledTime;
            public int maxParticles = 1000;
            public ParticleSystemStopAction stopAction;
        }

        public MainModule main => new MainModule(s);

        private float Now => s.useUnscaledTime ? Time.unscaledTime : Time.time;

        /// <summary>Seconds since Play, scaled by the simulation speed.</summary>
        public float time
        {
            get
            {
                if (!playing) return 0f;
                float t = ((paused ? pausedAt : Now) - startTime) * s.simulationSpeed;
                return s.loop && s.duration > 0f ? t % s.duration : Mathf.Min(t, s.duration);
            }
            set => startTime = Now - value / Mathf.Max(s.simulationSpeed, 1e-6f);
        }

        private bool Finished()
        {
            if (!playing || paused) return false;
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
        public bool isEmitting { get { Refresh(); return playing && !paused && emitting && (s.loop || (Now - startTime) * s.simulationSpeed < s.duration); } }
        public bool isStopped { get { Refresh(); return !playing; } }
        public bool isPaused => playing && paused;

        /// <summary>The particles given by Emit while alive (no emission is simulated), capped at maxParticles.</summary>
        public int particleCount
        {
            get
            {
                Refresh();
                return playing ? Mathf.Min(emitted, s.maxParticles) : 0;
            }
        }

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

        public void Pause() => Pause(true);

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem p in Targets(withChildren))
            {
                if (!p.playing || p.paused) continue;
                p.paused = true;
                p.pausedAt = p.Now;
            }
        }

        public void Clear() => Clear(true);

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem p in Targets(withChildren))
            {
                p.emitted = 0;
                if (!p.emitting) p.playing = false;
            }
        }

        public void Emit(int count)
        {
            Refresh();
            if (!playing)
            {
                playing = true;
                emitting = false;
                startTime = Now;
            }
            if (!emitting) stopTime = Now;
            emitted += count;
        }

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

            public MinMaxCurve(float min, float max)
            {
                mode = ParticleSystemCurveMode.TwoConstants;
                constantMin = min;
                constantMax = max;
                curveMultiplier = 1f;
                curveMin = null;
                curveMax = null;
            }

            public MinMaxCurve(float multiplier, AnimationCurve curve)
            {
                mode = ParticleSystemCurveMode.Curve;
                constantMin = 0f;
                constantMax = multiplier;
                curveMultiplier = multiplier;
                curveMin = null;
                curveMax = curve;
            }

            public ParticleSystemCurveMode mode { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float curveMultiplier { get; set; }
            public AnimationCurve curveMin { get; set; }
            public AnimationCurve curveMax { get; set; }

            public float constant
            {
                get => constantMax;
                set
                {
                    constantMin = value;
                    constantMax = value;
                }
            }

            public AnimationCurve curve
            {
                get => curveMax;
                set => curveMax = value;
            }

            public float Evaluate(float time, float lerpFactor = 0f)
            {
                switch (mode)
                {
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(constantMin, constantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve: return curveMax != null ? curveMax.Evaluate(time) * curveMultiplier : curveMultiplier;
                    case ParticleSystemCurveMode.TwoCurves:
                        float a = curveMin != null ? curveMin.Evaluate(time) : 0f;
                        float b = curveMax != null ? curveMax.Evaluate(time) : 0f;
                        return Mathf.Lerp(a, b, lerpFactor) * curveMultiplier;
                    default: return constantMax;
                }
            }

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

            public MinMaxGradient(Gradient min, Gradient max)
            {
                mode = ParticleSystemGradientMode.TwoGradients;
                colorMin = default;
                colorMax = default;
                gradientMin = min;
                gradientMax = max;
            }

            public ParticleSystemGradientMode mode { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Gradient gradientMin { get; set; }
            public Gradient gradientMax { get; set; }

            public Color color
            {
                get => colorMax;
                set
                {
                    colorMin = value;
                    colorMax = value;
                }
            }

            public Gradient gradient
            {
                get => gradientMax;
                set => gradientMax = value;
            }

            public Color Evaluate(float time, float lerpFactor = 0f)
            {
                switch (mode)
                {
                    case ParticleSystemGradientMode.TwoColors: return Color.Lerp(colorMin, colorMax, lerpFactor);
                    case ParticleSystemGradientMode.Gradient: return gradientMax != null ? gradientMax.Evaluate(time) : Color.white;
                    case ParticleSystemGradientMode.TwoGradients:
                        Color a = gradientMin != null ? gradientMin.Evaluate(time) : Color.white;
                        Color b = gradientMax != null ? gradientMax.Evaluate(time) : Color.white;
                        return Color.Lerp(a, b, lerpFactor);
                    default: return colorMax;
                }
            }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        public struct MainModule
        {
            private readonly Settings s;
            internal MainModule(Settings s) { this.s = s; }

            public float duration { get => s.duration; set => s.duration = value; }
            public bool loop { get => s.loop; set => s.loop = value; }
            public bool playOnAwake { get => s.playOnAwake; set => s.playOnAwake = value; }
            public MinMaxCurve startLifetime { get => s.startLifetime; set => s.startLifetime = value; }
            public float startLifetimeMultiplier { get => s.startLifetime.constantMax; set => s.startLifetime = value; }
            public MinMaxCurve startSpeed { get => s.startSpeed; set => s.startSpeed = value; }
            public float startSpeedMultiplier { get => s.startSpeed.constantMax; set => s.startSpeed = value; }
            public MinMaxCurve startSize { get => s.startSize; set => s.startSize = value; }
            public float startSizeMultiplier { get => s.startSize.constantMax; set => s.startSize = value; }
            public MinMaxGradient startColor { get => s.startColor; set => s.startColor = value; }
            public float simulationSpeed { get => s.simulationSpeed; set => s.simulationSpeed = value; }
            public bool useUnscaledTime { get => s.useUnscaledTime; set => s.useUnscaledTime = value; }
            public int maxParticles { get => s.maxParticles; set => s.maxParticles = value; }
            public ParticleSystemStopAction stopAction { get => s.stopAction; set => s.stopAction = value; }
        }
    }
}
