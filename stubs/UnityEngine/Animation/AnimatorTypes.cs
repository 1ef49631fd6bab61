// Stand-in for the Unity engine: the small value types the Animator reports (state, transition and clip info) and its enums.
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal int shortHash;
        internal int fullHash;
        internal int tag;
        internal float time;
        internal float len;
        internal float spd;

        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h != 0 && (h == shortHash || h == fullHash);
        }

        public bool IsTag(string tag) => Animator.StringToHash(tag) == this.tag;

        public int shortNameHash => shortHash;
        public int fullPathHash => fullHash;
        public int nameHash => fullHash;
        public int tagHash => tag;
        public float normalizedTime => time;
        public float length => len;
        public float speed => spd;
    }

    public struct AnimatorTransitionInfo
    {
        internal int name;
        internal int full;
        internal int user;
        internal float time;
        internal float dur;

        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h != 0 && (h == this.name || h == full);
        }

        public bool IsUserName(string name) => Animator.StringToHash(name) == user;

        public int fullPathHash => full;
        public int nameHash => name;
        public int userNameHash => user;
        public float normalizedTime => time;
        public float duration => dur;
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip clipValue;
        internal float weightValue;

        /// <summary>Stand-in only: a clip playing at a weight.</summary>
        public AnimatorClipInfo(AnimationClip clip, float weight)
        {
            clipValue = clip;
            weightValue = weight;
        }

        public AnimationClip clip => clipValue;
        public float weight => weightValue;
    }

    public enum AnimatorCullingMode
    {
        AlwaysAnimate = 0,
        CullUpdateTransforms = 1,
        CullCompletely = 2
    }

    public enum AvatarIKGoal
    {
        LeftFoot = 0,
        RightFoot = 1,
        LeftHand = 2,
        RightHand = 3
    }

    public enum AvatarIKHint
    {
        LeftKnee = 0,
        RightKnee = 1,
        LeftElbow = 2,
        RightElbow = 3
    }

    public enum HumanBodyBones
    {
        Hips = 0, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
        LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand,
        LeftToes, RightToes, LeftEye, RightEye, Jaw, UpperChest = 54, LastBone = 55
    }
}
