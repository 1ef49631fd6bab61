// Stand-in for the Unity engine: Animator keeps its parameters and, per layer, the state Play/CrossFade asked for; its clock runs on Time.time (or Update(dt)), no clip plays and no animation event fires.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private static readonly Dictionary<int, string> names = new Dictionary<int, string>();

        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        private readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        private readonly List<Layer> layers = new List<Layer>();
        private readonly Dictionary<int, Vector3> ikPositions = new Dictionary<int, Vector3>();
        private readonly Dictionary<int, Quaternion> ikRotations = new Dictionary<int, Quaternion>();
        private readonly Dictionary<int, float> ikWeights = new Dictionary<int, float>();
        private RuntimeAnimatorController controller;
        private float clock;
        private float lastTime = float.NaN;

        private class Layer
        {
            public int Short, Full;
            public float Start;
            public float Length = 1f;
            public bool InTransition;
            public int NextShort, NextFull;
            public float NextStart, NextLength = 1f;
            public float TransitionStart, TransitionDuration;
            public float Weight;
        }

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => controller;
            set
            {
                bool changed = !ReferenceEquals(controller, value);
                controller = value;
                // Layers are rebuilt only when none exist yet, so a later change of controller
                // keeps the current states, whereas Unity restarts the state machines when another
                // controller is assigned.
                if (changed && layers.Count == 0) ResetLayers();
            }
        }

        // ---- hashes -------------------------------------------------------------------------

        /// <summary>CRC-32 of the UTF-8 name, as an int; remembers the name for transition names.</summary>
        public static int StringToHash(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
            }
            int h = (int)~crc;
            lock (names) names[h] = name;
            return h;
        }

        private static string NameOf(int hash)
        {
            lock (names) return names.TryGetValue(hash, out string n) ? n : null;
        }
        /// <summary>
        /// Any id is accepted, and unset ones read as zero or false, whereas Unity warns when the
        /// controller has no parameter with that id.
        /// </summary>
        public void SetFloat(int id, float value) => floats[id] = value;
        public float GetFloat(int id) => floats.TryGetValue(id, out float v) ? v : 0f;
        public void SetInteger(int id, int value) => ints[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => ints.TryGetValue(id, out int v) ? v : 0;
        public void SetBool(int id, bool value) => bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => bools.TryGetValue(id, out bool v) && v;
        /// <summary>
        /// The trigger stays true because nothing here consumes it, whereas Unity resets a trigger
        /// once a transition uses it.
        /// </summary>
        public void SetTrigger(int id) => bools[id] = true;

        // ---- layers and states --------------------------------------------------------------

        private void ResetLayers()
        {
            layers.Clear();
            layers.Add(new Layer { Weight = 1f });
            string start = controller?.defaultState;
            if (!string.IsNullOrEmpty(start)) Enter(layers[0], start, 0);
        }

        private Layer GetLayer(int index)
        {
            SyncClock();
            if (layers.Count == 0) ResetLayers();
            if (index < 0) index = 0;
            while (layers.Count <= index)
            {
                // Each layer of a controller starts in its default state, as layer 0 does.
                var added = new Layer { Weight = 0f };
                layers.Add(added);
                string start = controller?.defaultState;
                if (!string.IsNullOrEmpty(start)) Enter(added, start, 0);
            }
            return layers[index];
        }

        private void SyncClock()
        {
            float now = Time.time;
            if (float.IsNaN(lastTime)) lastTime = now;
            if (now > lastTime && enabled && gameObject != null && gameObject.activeInHierarchy) Advance((now - lastTime) * speed);
            lastTime = now;
        }

        private void Advance(float dt)
        {
            clock += dt;
            foreach (Layer l in layers)
            {
                if (l.InTransition && clock >= l.TransitionStart + l.TransitionDuration)
                {
                    l.InTransition = false;
                    l.Short = l.NextShort;
                    l.Full = l.NextFull;
                    l.Start = l.NextStart;
                    l.Length = l.NextLength;
                }
            }
        }

        private float LengthOf(int shortHash)
        {
            AnimationClip c = ClipOf(shortHash);
            return c != null && c.length > 0f ? c.length : 1f;
        }

        /// <summary>The controller's clip named as the state, if any.</summary>
        private AnimationClip ClipOf(int shortHash)
        {
            string n = NameOf(shortHash);
            if (n != null && controller != null)
            {
                foreach (AnimationClip c in controller.animationClips)
                {
                    if (c != null && c.name == n) return c;
                }
            }
            return null;
        }

        private void Hashes(int stateHash, int layer, out int shortHash, out int fullHash)
        {
            string n = NameOf(stateHash);
            if (n == null)
            {
                shortHash = fullHash = stateHash;
                return;
            }
            int dot = n.LastIndexOf('.');
            if (dot >= 0)
            {
                shortHash = StringToHash(n.Substring(dot + 1));
                fullHash = stateHash;
            }
            else
            {
                shortHash = stateHash;
                fullHash = StringToHash(GetLayerName(layer) + "." + n);
            }
        }

        private void Enter(Layer l, string stateName, float normalizedTime) =>
            Enter(l, StringToHash(stateName), layers.IndexOf(l), normalizedTime);

        private void Enter(Layer l, int stateHash, int layer, float normalizedTime)
        {
            Hashes(stateHash, layer, out l.Short, out l.Full);
            l.Length = LengthOf(l.Short);
            l.Start = clock - (float.IsInfinity(normalizedTime) ? 0f : normalizedTime) * l.Length;
            l.InTransition = false;
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            Play(StringToHash(stateName), layer, normalizedTime);

        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // Layer -1 always means layer 0 here, whereas Unity plays the first state with that
            // name or hash on any layer.
            int index = layer < 0 ? 0 : layer;
            Enter(GetLayer(index), stateNameHash, index, normalizedTime);
        }

        public void CrossFade(int stateHashName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity, float normalizedTransitionTime = 0f)
        {
            // normalizedTransitionTime is ignored, so each fade starts at its beginning, whereas
            // Unity begins the transition that far through.
            Layer l = GetLayer(layer < 0 ? 0 : layer);
            float offset = float.IsInfinity(normalizedTimeOffset) ? 0f : normalizedTimeOffset;
            BeginTransition(l, stateHashName, layer < 0 ? 0 : layer, normalizedTransitionDuration * l.Length, offset, true);
        }

        public void CrossFadeInFixedTime(int stateHashName, float fixedTransitionDuration, int layer = -1, float fixedTimeOffset = 0f, float normalizedTransitionTime = 0f)
        {
            // normalizedTransitionTime is ignored here too, unlike Unity.
            Layer l = GetLayer(layer < 0 ? 0 : layer);
            BeginTransition(l, stateHashName, layer < 0 ? 0 : layer, fixedTransitionDuration, fixedTimeOffset, false);
        }

        private void BeginTransition(Layer l, int stateHash, int layer, float seconds, float offset, bool offsetNormalized)
        {
            if (l.Short == 0 && l.Full == 0 || seconds <= 0f)
            {
                Enter(l, stateHash, layer, 0f);
                l.Start -= offsetNormalized ? offset * l.Length : offset;
                return;
            }
            Hashes(stateHash, layer, out l.NextShort, out l.NextFull);
            l.NextLength = LengthOf(l.NextShort);
            l.NextStart = clock - (offsetNormalized ? offset * l.NextLength : offset);
            l.TransitionStart = clock;
            l.TransitionDuration = seconds;
            l.InTransition = true;
        }

        /// <summary>Moves the animator's clock on by deltaTime (scaled by speed); 0 applies pending changes, which the stand-in applies at once.</summary>
        public void Update(float deltaTime)
        {
            SyncClock();
            if (deltaTime > 0f) Advance(deltaTime * speed);
        }

        public void Rebind()
        {
            SyncClock();
            ResetLayers();
        }

        public bool IsInTransition(int layerIndex) => GetLayer(layerIndex).InTransition;

        private static AnimatorStateInfo Info(int shortHash, int fullHash, float start, float length, float now, float spd) =>
            new AnimatorStateInfo
            {
                shortHash = shortHash,
                fullHash = fullHash,
                time = length > 0f ? (now - start) / length : 0f,
                len = length,
                spd = spd
            };

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Layer l = GetLayer(layerIndex);
            return Info(l.Short, l.Full, l.Start, l.Length, clock, speed);
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex)
        {
            Layer l = GetLayer(layerIndex);
            return l.InTransition ? Info(l.NextShort, l.NextFull, l.NextStart, l.NextLength, clock, speed) : default;
        }

        public AnimatorTransitionInfo GetAnimatorTransitionInfo(int layerIndex)
        {
            Layer l = GetLayer(layerIndex);
            if (!l.InTransition) return default;
            string from = NameOf(l.Short), to = NameOf(l.NextShort);
            int nameHash = from != null && to != null ? StringToHash(from + " -> " + to) : 0;
            return new AnimatorTransitionInfo
            {
                name = nameHash,
                full = nameHash,
                time = l.TransitionDuration > 0f ? (clock - l.TransitionStart) / l.TransitionDuration : 1f,
                dur = l.TransitionDuration
            };
        }

        public int layerCount
        {
            get
            {
                // Only layers created so far are counted, and there is always at least one,
                // whereas Unity counts the controller's layers.
                GetLayer(0);
                return layers.Count;
            }
        }

        /// <summary>The clip of the layer's current state, its weight falling as a transition out of it runs.</summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            Layer l = GetLayer(layerIndex);
            AnimationClip clip = ClipOf(l.Short);
            if (clip == null) return new AnimatorClipInfo[0];
            float weight = l.InTransition ? 1f - Mathf.Clamp01((clock - l.TransitionStart) / l.TransitionDuration) : 1f;
            return new[] { new AnimatorClipInfo { clipValue = clip, weightValue = weight } };
        }

        /// <summary>
        /// Layers after the first get made-up names of the form Layer n, whereas Unity returns the
        /// names set in the controller.
        /// </summary>
        public string GetLayerName(int layerIndex) => layerIndex <= 0 ? "Base Layer" : "Layer " + layerIndex;

        public void SetLayerWeight(int layerIndex, float weight) => GetLayer(layerIndex).Weight = weight;
        public float GetLayerWeight(int layerIndex) => GetLayer(layerIndex).Weight;

        // ---- IK and bones (stored only) -----------------------------------------------------

        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) => ikPositions[(int)goal] = goalPosition;
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) => ikRotations[(int)goal] = goalRotation;
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) => ikWeights[(int)goal] = value;
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) => ikWeights[100 + (int)goal] = value;
        public void SetIKHintPosition(AvatarIKHint hint, Vector3 hintPosition) => ikPositions[200 + (int)hint] = hintPosition;
        public void SetIKHintPositionWeight(AvatarIKHint hint, float value) => ikWeights[200 + (int)hint] = value;
    }
}
