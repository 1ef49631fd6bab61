// Stand-in for the Unity engine: the Post Processing package (UnityEngine.Rendering.PostProcessing): volumes, profiles and effect settings as holders of their values; no image effect is applied.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Rendering.PostProcessing
{
    public abstract class ParameterOverride
    {
        public bool overrideState;

        internal abstract ParameterOverride Copy();
    }

    [Serializable]
    public class ParameterOverride<T> : ParameterOverride
    {
        public T value;

        public ParameterOverride()
            : this(default, false)
        {
        }

        public ParameterOverride(T value)
            : this(value, false)
        {
        }

        public ParameterOverride(T value, bool overrideState)
        {
            this.value = value;
            this.overrideState = overrideState;
        }

        public void Override(T x)
        {
            overrideState = true;
            value = x;
        }

        public virtual void Interp(T from, T to, float t) => value = t > 0f ? to : from;

        internal override ParameterOverride Copy() => (ParameterOverride)MemberwiseClone();

        public static implicit operator T(ParameterOverride<T> prop) => prop.value;
    }

    [Serializable]
    public sealed class FloatParameter : ParameterOverride<float>
    {
        public override void Interp(float from, float to, float t) => value = from + (to - from) * t;
    }

    [Serializable]
    public sealed class IntParameter : ParameterOverride<int>
    {
    }

    [Serializable]
    public sealed class BoolParameter : ParameterOverride<bool>
    {
    }

    [Serializable]
    public sealed class ColorParameter : ParameterOverride<Color>
    {
        public override void Interp(Color from, Color to, float t) => value = Color.Lerp(from, to, t);
    }

    [Serializable]
    public sealed class Vector2Parameter : ParameterOverride<Vector2>
    {
    }

    [Serializable]
    public sealed class Vector4Parameter : ParameterOverride<Vector4>
    {
    }

    [Serializable]
    public sealed class TextureParameter : ParameterOverride<Texture>
    {
    }

    [Serializable]
    public sealed class SplineParameter : ParameterOverride<AnimationCurve>
    {
    }

    [Serializable]
    public class PostProcessEffectSettings : ScriptableObject
    {
        public bool active = true;
        public BoolParameter enabled = new BoolParameter { value = false };

        public void SetAllOverridesTo(bool state, bool excludeEnabled = true)
        {
            foreach (ParameterOverride p in Parameters())
            {
                if (excludeEnabled && ReferenceEquals(p, enabled)) continue;
                p.overrideState = state;
            }
        }

        public virtual bool IsEnabledAndSupported(PostProcessRenderContext context) => enabled.value;

        internal IEnumerable<ParameterOverride> Parameters()
        {
            foreach (FieldInfo f in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (typeof(ParameterOverride).IsAssignableFrom(f.FieldType) && f.GetValue(this) is ParameterOverride p) yield return p;
            }
        }

        /// <summary>A new settings object of the same type with copies of this one's values.</summary>
        internal PostProcessEffectSettings Copy()
        {
            var copy = (PostProcessEffectSettings)CreateInstance(GetType());
            copy.name = name;
            foreach (FieldInfo f in GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (f.DeclaringType == typeof(Object) || f.IsInitOnly) continue;
                if (!typeof(PostProcessEffectSettings).IsAssignableFrom(f.DeclaringType)) continue;
                object v = f.GetValue(this);
                f.SetValue(copy, v is ParameterOverride p ? p.Copy() : v);
            }
            return copy;
        }
    }

    public sealed class PostProcessRenderContext
    {
    }

    public enum AmbientOcclusionMode
    {
        ScalableAmbientObscurance = 0,
        MultiScaleVolumetricObscurance = 1
    }

    [Serializable]
    public sealed class AmbientOcclusion : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter { value = 0f };
        public ColorParameter color = new ColorParameter { value = Color.black };
        public FloatParameter radius = new FloatParameter { value = 0.25f };
        public FloatParameter thicknessModifier = new FloatParameter { value = 1f };
        public BoolParameter ambientOnly = new BoolParameter { value = true };
    }

    [Serializable]
    public sealed class Grain : PostProcessEffectSettings
    {
        public BoolParameter colored = new BoolParameter { value = true };
        public FloatParameter intensity = new FloatParameter { value = 0f };
        public FloatParameter size = new FloatParameter { value = 1f };
        public FloatParameter lumContrib = new FloatParameter { value = 0.8f };
    }

    [Serializable]
    public sealed class Bloom : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter { value = 0f };
        public FloatParameter threshold = new FloatParameter { value = 1f };
        public FloatParameter softKnee = new FloatParameter { value = 0.5f };
        public ColorParameter color = new ColorParameter { value = Color.white };
    }

    [Serializable]
    public sealed class Vignette : PostProcessEffectSettings
    {
        public ColorParameter color = new ColorParameter { value = Color.black };
        public Vector2Parameter center = new Vector2Parameter { value = new Vector2(0.5f, 0.5f) };
        public FloatParameter intensity = new FloatParameter { value = 0f };
        public FloatParameter smoothness = new FloatParameter { value = 0.2f };
        public FloatParameter roundness = new FloatParameter { value = 1f };
        public BoolParameter rounded = new BoolParameter { value = false };
    }

    [Serializable]
    public sealed class ColorGrading : PostProcessEffectSettings
    {
        public FloatParameter temperature = new FloatParameter { value = 0f };
        public FloatParameter tint = new FloatParameter { value = 0f };
        public ColorParameter colorFilter = new ColorParameter { value = Color.white };
        public FloatParameter hueShift = new FloatParameter { value = 0f };
        public FloatParameter saturation = new FloatParameter { value = 0f };
        public FloatParameter brightness = new FloatParameter { value = 0f };
        public FloatParameter postExposure = new FloatParameter { value = 0f };
        public FloatParameter contrast = new FloatParameter { value = 0f };
    }

    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();
        public bool isDirty = true;

        public T AddSettings<T>() where T : PostProcessEffectSettings => (T)AddSettings(typeof(T));

        public PostProcessEffectSettings AddSettings(Type type)
        {
            if (HasSettings(type)) throw new InvalidOperationException("Effect already exists in the stack");
            var effect = (PostProcessEffectSettings)CreateInstance(type);
            effect.name = type.Name;
            effect.enabled.value = true;
            settings.Add(effect);
            isDirty = true;
            return effect;
        }

        public PostProcessEffectSettings AddSettings(PostProcessEffectSettings effect)
        {
            if (HasSettings(effect.GetType())) throw new InvalidOperationException("Effect already exists in the stack");
            settings.Add(effect);
            isDirty = true;
            return effect;
        }

        public void RemoveSettings<T>() where T : PostProcessEffectSettings => RemoveSettings(typeof(T));

        public void RemoveSettings(Type type)
        {
            settings.RemoveAll(s => s != null && s.GetType() == type);
            isDirty = true;
        }

        public bool HasSettings<T>() where T : PostProcessEffectSettings => HasSettings(typeof(T));

        public bool HasSettings(Type type)
        {
            foreach (PostProcessEffectSettings s in settings)
            {
                if (s != null && s.GetType() == type) return true;
            }
            return false;
        }

        public T GetSetting<T>() where T : PostProcessEffectSettings
        {
            foreach (PostProcessEffectSettings s in settings)
            {
                if (s is T t) return t;
            }
            return null;
        }

        public bool TryGetSettings<T>(out T outSetting) where T : PostProcessEffectSettings
        {
            outSetting = GetSetting<T>();
            return outSetting != null;
        }

        /// <summary>A profile with copies of this one's settings (what a volume's profile instance holds).</summary>
        internal PostProcessProfile Copy()
        {
            var copy = CreateInstance<PostProcessProfile>();
            copy.name = name + " (Instance)";
            foreach (PostProcessEffectSettings s in settings)
            {
                if (s != null) copy.settings.Add(s.Copy());
            }
            return copy;
        }
    }

    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile sharedProfile;
        public bool isGlobal;
        public float blendDistance;
        public float weight = 1f;
        public float priority;

        private PostProcessProfile internalProfile;

        /// <summary>The volume's own copy of the shared profile, made on first use, as the package does.</summary>
        public PostProcessProfile profile
        {
            get
            {
                if (internalProfile == null)
                {
                    internalProfile = sharedProfile != null ? sharedProfile.Copy() : CreateInstance();
                }
                return internalProfile;
            }
            set => internalProfile = value;
        }

        private static PostProcessProfile CreateInstance() => ScriptableObject.CreateInstance<PostProcessProfile>();

        public bool HasInstantiatedProfile() => internalProfile != null;
    }

    public sealed class PostProcessLayer : MonoBehaviour
    {
        public Transform volumeTrigger;
        public LayerMask volumeLayer;
        public bool stopNaNPropagation = true;
        public bool finalBlitToCameraTarget;
    }
}
