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

        public ParameterOverride(T value, bool overrideState)
        {
            this.value = value;
            this.overrideState = overrideState;
        }

        internal override ParameterOverride Copy() => (ParameterOverride)MemberwiseClone();

        public static implicit operator T(ParameterOverride<T> prop) => prop.value;
    }

    [Serializable]
    public sealed class FloatParameter : ParameterOverride<float>
    {
    }

    [Serializable]
    public sealed class BoolParameter : ParameterOverride<bool>
    {
    }

    [Serializable]
    public sealed class ColorParameter : ParameterOverride<Color>
    {
    }

    [Serializable]
    public class PostProcessEffectSettings : ScriptableObject
    {
        public bool active = true;
        public BoolParameter enabled = new BoolParameter { value = false };

        /// <summary>A new settings object of the same type with copies of this one's values.</summary>
        internal PostProcessEffectSettings Copy()
        {
            var copy = (PostProcessEffectSettings)CreateInstance(GetType());
            copy.name = name;
            foreach (FieldInfo f in GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (f.IsInitOnly || !typeof(PostProcessEffectSettings).IsAssignableFrom(f.DeclaringType)) continue;
                object v = f.GetValue(this);
                f.SetValue(copy, v is ParameterOverride p ? p.Copy() : v);
            }
            return copy;
        }
    }

    [Serializable]
    public sealed class AmbientOcclusion : PostProcessEffectSettings
    {
        public FloatParameter intensity = new FloatParameter { value = 0f };
        public ColorParameter color = new ColorParameter { value = Color.black };
        public FloatParameter radius = new FloatParameter { value = 0.25f };
    }

    [Serializable]
    public sealed class Grain : PostProcessEffectSettings
    {
        public BoolParameter colored = new BoolParameter { value = true };
        public FloatParameter intensity = new FloatParameter { value = 0f };
        public FloatParameter size = new FloatParameter { value = 1f };
    }

    public sealed class PostProcessProfile : ScriptableObject
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();

        public T AddSettings<T>() where T : PostProcessEffectSettings => (T)AddSettings(typeof(T));

        public PostProcessEffectSettings AddSettings(Type type)
        {
            if (HasSettings(type)) throw new InvalidOperationException("Effect already exists in the stack");
            var effect = (PostProcessEffectSettings)CreateInstance(type);
            effect.name = type.Name;
            effect.enabled.value = true;
            settings.Add(effect);
            return effect;
        }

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

        private PostProcessProfile internalProfile;

        /// <summary>The volume's own copy of the shared profile, made on first use, as the package does.</summary>
        public PostProcessProfile profile
        {
            get
            {
                if (internalProfile == null)
                {
                    internalProfile = sharedProfile != null ? sharedProfile.Copy() : ScriptableObject.CreateInstance<PostProcessProfile>();
                }
                return internalProfile;
            }
            set => internalProfile = value;
        }
    }
}
