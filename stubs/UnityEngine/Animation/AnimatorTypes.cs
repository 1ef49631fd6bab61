// Stand-in for the Unity engine: the small value types the Animator reports (state, transition and clip info) and its enums.
namespace UnityEngine
{
    /// <summary>
    /// Only shortNameHash and normalizedTime are exposed; Unity's struct also offers fullPathHash,
    /// length and speed.
    /// </summary>
    public struct AnimatorStateInfo
    {
        internal int shortHash;
        internal int fullHash;
        internal float time;
        internal float len;
        internal float spd;

        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h != 0 && (h == shortHash || h == fullHash);
        }

        public int shortNameHash => shortHash;
        public float normalizedTime => time;
    }

    /// <summary>
    /// Exposes no properties, unlike Unity's nameHash, normalizedTime and duration.
    /// </summary>
    public struct AnimatorTransitionInfo
    {
        internal int name;
        internal int full;
        internal float time;
        internal float dur;

        public bool IsName(string name)
        {
            int h = Animator.StringToHash(name);
            return h != 0 && (h == this.name || h == full);
        }
    }

    public struct AnimatorClipInfo
    {
        internal AnimationClip clipValue;
        internal float weightValue;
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
}
