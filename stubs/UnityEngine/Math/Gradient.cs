// Stand-in for the Unity engine: Gradient with its color and alpha keys, evaluated by blending or by fixed steps.
using System;

namespace UnityEngine
{
    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1,
        PerceptualBlend = 2,
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time)
        {
            color = col;
            this.time = time;
        }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha;
        public float time;

        public GradientAlphaKey(float alpha, float time)
        {
            this.alpha = alpha;
            this.time = time;
        }
    }

    [Serializable]
    public class Gradient : IEquatable<Gradient>
    {
        [SerializeField] private GradientColorKey[] m_ColorKeys;
        [SerializeField] private GradientAlphaKey[] m_AlphaKeys;
        [SerializeField] private GradientMode m_Mode;

        // White and opaque from 0 to 1, as a new Unity gradient is.
        public Gradient()
        {
            m_ColorKeys = new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
            m_AlphaKeys = new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
            m_Mode = GradientMode.Blend;
        }

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])(m_ColorKeys ?? new GradientColorKey[0]).Clone();
            set
            {
                var copy = value == null ? new GradientColorKey[0] : (GradientColorKey[])value.Clone();
                Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
                m_ColorKeys = copy;
            }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])(m_AlphaKeys ?? new GradientAlphaKey[0]).Clone();
            set
            {
                var copy = value == null ? new GradientAlphaKey[0] : (GradientAlphaKey[])value.Clone();
                Array.Sort(copy, (a, b) => a.time.CompareTo(b.time));
                m_AlphaKeys = copy;
            }
        }

        public Color Evaluate(float time)
        {
            Color c = EvaluateColor(time);
            c.a = EvaluateAlpha(time);
            return c;
        }

        private Color EvaluateColor(float time)
        {
            GradientColorKey[] k = m_ColorKeys;
            if (k == null || k.Length == 0) return Color.white;
            if (time <= k[0].time) return k[0].color;
            for (int i = 1; i < k.Length; i++)
            {
                if (time <= k[i].time)
                {
                    // Only Fixed is treated as its own mode here, so PerceptualBlend takes the
                    // same straight RGB blend as Blend, whereas Unity blends that mode in a
                    // perceptual color space.
                    if (m_Mode == GradientMode.Fixed) return k[i].color;
                    float span = k[i].time - k[i - 1].time;
                    float t = span > 0f ? (time - k[i - 1].time) / span : 1f;
                    return Color.LerpUnclamped(k[i - 1].color, k[i].color, t);
                }
            }
            return k[k.Length - 1].color;
        }

        private float EvaluateAlpha(float time)
        {
            GradientAlphaKey[] k = m_AlphaKeys;
            if (k == null || k.Length == 0) return 1f;
            if (time <= k[0].time) return k[0].alpha;
            for (int i = 1; i < k.Length; i++)
            {
                if (time <= k[i].time)
                {
                    if (m_Mode == GradientMode.Fixed) return k[i].alpha;
                    float span = k[i].time - k[i - 1].time;
                    float t = span > 0f ? (time - k[i - 1].time) / span : 1f;
                    return k[i - 1].alpha + (k[i].alpha - k[i - 1].alpha) * t;
                }
            }
            return k[k.Length - 1].alpha;
        }

        public bool Equals(Gradient other)
        {
            if (other is null) return false;
            if (ReferenceEquals(this, other)) return true;
            if (m_Mode != other.m_Mode) return false;
            GradientColorKey[] ca = colorKeys, cb = other.colorKeys;
            GradientAlphaKey[] aa = alphaKeys, ab = other.alphaKeys;
            if (ca.Length != cb.Length || aa.Length != ab.Length) return false;
            for (int i = 0; i < ca.Length; i++)
                if (ca[i].time != cb[i].time || ca[i].color != cb[i].color) return false;
            for (int i = 0; i < aa.Length; i++)
                if (aa[i].time != ab[i].time || aa[i].alpha != ab[i].alpha) return false;
            return true;
        }

        public override bool Equals(object o) => o is Gradient g && Equals(g);
        public override int GetHashCode() => (int)m_Mode;
    }
}
