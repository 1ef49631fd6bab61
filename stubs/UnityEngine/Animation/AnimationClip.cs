// Stand-in for the Unity engine: animation assets as plain holders (clips with a length, controllers with their clips and overrides); nothing plays.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        /// <summary>Seconds; settable in the stand-in since no clip data exists.</summary>
        public float length { get; set; } = 1f;
    }

    public class RuntimeAnimatorController : Object
    {
        private AnimationClip[] clips = new AnimationClip[0];

        /// <summary>Stand-in only: the state the layers start in (and return to on Rebind), if any.</summary>
        public virtual string defaultState { get; set; }

        public virtual AnimationClip[] animationClips
        {
            get => (AnimationClip[])clips.Clone();
            // Unity's animationClips has no setter, but this stub lets it be set, and null becomes
            // an empty array.
            set => clips = value ?? new AnimationClip[0];
        }
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly List<AnimationClip> extraOriginals = new List<AnimationClip>();
        private readonly Dictionary<AnimationClip, AnimationClip> overrides = new Dictionary<AnimationClip, AnimationClip>();

        public AnimatorOverrideController()
        {
        }

        public AnimatorOverrideController(RuntimeAnimatorController controller)
        {
            runtimeAnimatorController = controller;
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public override string defaultState
        {
            get => base.defaultState ?? runtimeAnimatorController?.defaultState;
            set => base.defaultState = value;
        }

        private List<AnimationClip> Originals()
        {
            var list = new List<AnimationClip>();
            if (runtimeAnimatorController != null) list.AddRange(runtimeAnimatorController.animationClips);
            foreach (AnimationClip c in extraOriginals)
            {
                if (!list.Contains(c)) list.Add(c);
            }
            return list;
        }

        private AnimationClip Original(string name, bool create)
        {
            foreach (AnimationClip c in Originals())
            {
                if (c != null && c.name == name) return c;
            }
            if (!create) return null;
            // The stand-in's base controllers hold no clips: a named slot is made on first use.
            var slot = new AnimationClip { name = name };
            extraOriginals.Add(slot);
            return slot;
        }

        public AnimationClip this[string name]
        {
            get
            {
                AnimationClip original = Original(name, false);
                return original == null ? null : this[original];
            }
            set => this[Original(name, true)] = value;
        }

        public AnimationClip this[AnimationClip clip]
        {
            get => clip != null && overrides.TryGetValue(clip, out AnimationClip o) && o != null ? o : clip;
            set
            {
                if (clip == null) return;
                if (!Originals().Contains(clip)) extraOriginals.Add(clip);
                overrides[clip] = value;
            }
        }

        public int overridesCount => Originals().Count;

        public void GetOverrides(List<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            overrides.Clear();
            foreach (AnimationClip c in Originals())
            {
                this.overrides.TryGetValue(c, out AnimationClip o);
                overrides.Add(new KeyValuePair<AnimationClip, AnimationClip>(c, o));
            }
        }

        public void ApplyOverrides(IList<KeyValuePair<AnimationClip, AnimationClip>> overrides)
        {
            foreach (KeyValuePair<AnimationClip, AnimationClip> pair in overrides)
            {
                this[pair.Key] = pair.Value;
            }
        }

        public override AnimationClip[] animationClips
        {
            get
            {
                var list = new List<AnimationClip>();
                foreach (AnimationClip c in Originals()) list.Add(this[c]);
                return list.ToArray();
            }
        }
    }
}
