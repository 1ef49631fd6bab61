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

    public enum ParticleSystemSimulationSpace
    {
        Local = 0,
        World = 1,
        Custom = 2
    }

    public enum ParticleSystemScalingMode
    {
        Hierarchy = 0,
        Local = 1,
        Shape = 2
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

    public enum ParticleSystemShapeType
    {
        Sphere = 0,
        Hemisphere = 2,
        Cone = 4,
        Box = 5,
        Mesh = 6,
        Circle = 10,
        Edge = 12
    }

    public enum ParticleSystemRenderMode
    {
        Billboard = 0,
        Stretch = 1,
        HorizontalBillboard = 2,
        VerticalBillboard = 3,
        Mesh = 4,
        None = 5
    }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public Mesh mesh { get; set; }
        public Material trailMaterial { get; set; }
        public float minParticleSize { get; set; }
        public float maxParticleSize { get; set; } = 0.5f;
        public float lengthScale { get; set; } = 2f;
        public float velocityScale { get; set; }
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
            public bool prewarm;
            public bool playOnAwake = true;
            public MinMaxCurve startDelay = 0f;
            public MinMaxCurve startLifetime = 5f;
            public MinMaxCurve startSpeed = 5f;
            public MinMaxCurve startSize = 1f;
            public MinMaxCurve startRotation = 0f;
            public MinMaxGradient startColor = Color.white;
            public MinMaxCurve gravityModifier = 0f;
            public float simulationSpeed = 1f;
            public bool useUnscaledTime;
            public ParticleSystemSimulationSpace simulationSpace;
            public Transform customSimulationSpace;
            public ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local;
            public int maxParticles = 1000;
            public ParticleSystemStopAction stopAction;
            public bool emissionEnabled = true;
            public MinMaxCurve rateOverTime = 10f;
            public MinMaxCurve rateOverDistance = 0f;
            public readonly List<Burst> bursts = new List<Burst>();
            public bool shapeEnabled = true;
            public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
            public float radius = 1f;
            public float angle = 25f;
            public float arc = 360f;
            public Vector3 shapePosition;
            public Vector3 shapeRotation;
            public Vector3 shapeScale = Vector3.one;
            public bool colorOverLifetimeEnabled;
            public MinMaxGradient colorOverLifetime = Color.white;
            public bool sizeOverLifetimeEnabled;
            public MinMaxCurve sizeOverLifetime = 1f;
            public bool velocityOverLifetimeEnabled;
            public MinMaxCurve velX = 0f, velY = 0f, velZ = 0f;
            public bool noiseEnabled;
            public MinMaxCurve noiseStrength = 1f;
            public bool trailsEnabled;
            public MinMaxCurve trailLifetime = 1f;
        }

        public MainModule main => new MainModule(s);
        public EmissionModule emission => new EmissionModule(s);
        public ShapeModule shape => new ShapeModule(s);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(s);
        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule(s);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(s);
        public NoiseModule noise => new NoiseModule(s);
        public TrailModule trails => new TrailModule(s);

        public bool useAutoRandomSeed { get; set; } = true;
        public uint randomSeed { get; set; }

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

        /// <summary>Particles given by Emit, plus the bursts and the rate over time while emitting, capped at maxParticles.</summary>
        public int particleCount
        {
            get
            {
                Refresh();
                if (!playing) return 0;
                int n = emitted;
                if (emitting && s.emissionEnabled)
                {
                    float t = Mathf.Min(((paused ? pausedAt : Now) - startTime) * s.simulationSpeed, s.startLifetime.constantMax);
                    n += Mathf.FloorToInt(s.rateOverTime.constantMax * Mathf.Max(0f, t));
                    foreach (Burst b in s.bursts) n += (int)b.count.constantMax;
                }
                return Mathf.Min(n, s.maxParticles);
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

        public bool IsAlive() => IsAlive(true);
        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem p in Targets(withChildren))
            {
                if (!p.isStopped) return true;
            }
            return false;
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

        public void Emit(EmitParams emitParams, int count) => Emit(count);

        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            foreach (ParticleSystem p in Targets(withChildren))
            {
                if (restart || !p.playing)
                {
                    p.playing = true;
                    p.emitting = true;
                    p.emitted = 0;
                }
                p.paused = true;
                p.pausedAt = p.Now;
                p.startTime = p.Now - t;
            }
        }

        public static void ResetPreMappedBufferMemory() { }
        public static void SetMaximumPreMappedBufferCounts(int vertexBuffersCount, int indexBuffersCount) { }

        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startLifetime { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
            public bool applyShapeToPosition { get; set; }
        }

        public struct Burst
        {
            public Burst(float time, short count)
            {
                this.time = time;
                this.count = count;
                cycleCount = 1;
                repeatInterval = 0.01f;
                probability = 1f;
            }

            public Burst(float time, MinMaxCurve count)
            {
                this.time = time;
                this.count = count;
                cycleCount = 1;
                repeatInterval = 0.01f;
                probability = 1f;
            }

            public float time { get; set; }
            public MinMaxCurve count { get; set; }
            public int cycleCount { get; set; }
            public float repeatInterval { get; set; }
            public float probability { get; set; }
        }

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
            public bool prewarm { get => s.prewarm; set => s.prewarm = value; }
            public bool playOnAwake { get => s.playOnAwake; set => s.playOnAwake = value; }
            public MinMaxCurve startDelay { get => s.startDelay; set => s.startDelay = value; }
            public float startDelayMultiplier { get => s.startDelay.constantMax; set => s.startDelay = value; }
            public MinMaxCurve startLifetime { get => s.startLifetime; set => s.startLifetime = value; }
            public float startLifetimeMultiplier { get => s.startLifetime.constantMax; set => s.startLifetime = value; }
            public MinMaxCurve startSpeed { get => s.startSpeed; set => s.startSpeed = value; }
            public float startSpeedMultiplier { get => s.startSpeed.constantMax; set => s.startSpeed = value; }
            public MinMaxCurve startSize { get => s.startSize; set => s.startSize = value; }
            public float startSizeMultiplier { get => s.startSize.constantMax; set => s.startSize = value; }
            public MinMaxCurve startRotation { get => s.startRotation; set => s.startRotation = value; }
            public MinMaxGradient startColor { get => s.startColor; set => s.startColor = value; }
            public MinMaxCurve gravityModifier { get => s.gravityModifier; set => s.gravityModifier = value; }
            public float gravityModifierMultiplier { get => s.gravityModifier.constantMax; set => s.gravityModifier = value; }
            public float simulationSpeed { get => s.simulationSpeed; set => s.simulationSpeed = value; }
            public bool useUnscaledTime { get => s.useUnscaledTime; set => s.useUnscaledTime = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => s.simulationSpace; set => s.simulationSpace = value; }
            public Transform customSimulationSpace { get => s.customSimulationSpace; set => s.customSimulationSpace = value; }
            public ParticleSystemScalingMode scalingMode { get => s.scalingMode; set => s.scalingMode = value; }
            public int maxParticles { get => s.maxParticles; set => s.maxParticles = value; }
            public ParticleSystemStopAction stopAction { get => s.stopAction; set => s.stopAction = value; }
        }

        public struct EmissionModule
        {
            private readonly Settings s;
            internal EmissionModule(Settings s) { this.s = s; }

            public bool enabled { get => s.emissionEnabled; set => s.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => s.rateOverTime; set => s.rateOverTime = value; }
            public float rateOverTimeMultiplier { get => s.rateOverTime.constantMax; set => s.rateOverTime = value; }
            public MinMaxCurve rateOverDistance { get => s.rateOverDistance; set => s.rateOverDistance = value; }
            public float rateOverDistanceMultiplier { get => s.rateOverDistance.constantMax; set => s.rateOverDistance = value; }
            public int burstCount { get => s.bursts.Count; set { while (s.bursts.Count > value) s.bursts.RemoveAt(s.bursts.Count - 1); while (s.bursts.Count < value) s.bursts.Add(new Burst(0f, 30)); } }
            public void SetBursts(Burst[] bursts) { s.bursts.Clear(); s.bursts.AddRange(bursts); }
            public int GetBursts(Burst[] bursts) { int n = System.Math.Min(bursts.Length, s.bursts.Count); s.bursts.CopyTo(0, bursts, 0, n); return n; }
            public void SetBurst(int index, Burst burst) => s.bursts[index] = burst;
            public Burst GetBurst(int index) => s.bursts[index];
        }

        public struct ShapeModule
        {
            private readonly Settings s;
            internal ShapeModule(Settings s) { this.s = s; }

            public bool enabled { get => s.shapeEnabled; set => s.shapeEnabled = value; }
            public ParticleSystemShapeType shapeType { get => s.shapeType; set => s.shapeType = value; }
            public float radius { get => s.radius; set => s.radius = value; }
            public float angle { get => s.angle; set => s.angle = value; }
            public float arc { get => s.arc; set => s.arc = value; }
            public Vector3 position { get => s.shapePosition; set => s.shapePosition = value; }
            public Vector3 rotation { get => s.shapeRotation; set => s.shapeRotation = value; }
            public Vector3 scale { get => s.shapeScale; set => s.shapeScale = value; }
        }

        public struct ColorOverLifetimeModule
        {
            private readonly Settings s;
            internal ColorOverLifetimeModule(Settings s) { this.s = s; }

            public bool enabled { get => s.colorOverLifetimeEnabled; set => s.colorOverLifetimeEnabled = value; }
            public MinMaxGradient color { get => s.colorOverLifetime; set => s.colorOverLifetime = value; }
        }

        public struct SizeOverLifetimeModule
        {
            private readonly Settings s;
            internal SizeOverLifetimeModule(Settings s) { this.s = s; }

            public bool enabled { get => s.sizeOverLifetimeEnabled; set => s.sizeOverLifetimeEnabled = value; }
            public MinMaxCurve size { get => s.sizeOverLifetime; set => s.sizeOverLifetime = value; }
            public float sizeMultiplier { get => s.sizeOverLifetime.constantMax; set => s.sizeOverLifetime = value; }
        }

        public struct VelocityOverLifetimeModule
        {
            private readonly Settings s;
            internal VelocityOverLifetimeModule(Settings s) { this.s = s; }

            public bool enabled { get => s.velocityOverLifetimeEnabled; set => s.velocityOverLifetimeEnabled = value; }
            public MinMaxCurve x { get => s.velX; set => s.velX = value; }
            public MinMaxCurve y { get => s.velY; set => s.velY = value; }
            public MinMaxCurve z { get => s.velZ; set => s.velZ = value; }
        }

        public struct NoiseModule
        {
            private readonly Settings s;
            internal NoiseModule(Settings s) { this.s = s; }

            public bool enabled { get => s.noiseEnabled; set => s.noiseEnabled = value; }
            public MinMaxCurve strength { get => s.noiseStrength; set => s.noiseStrength = value; }
        }

        public struct TrailModule
        {
            private readonly Settings s;
            internal TrailModule(Settings s) { this.s = s; }

            public bool enabled { get => s.trailsEnabled; set => s.trailsEnabled = value; }
            public MinMaxCurve lifetime { get => s.trailLifetime; set => s.trailLifetime = value; }
        }
    }
}
