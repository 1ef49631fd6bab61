// Stand-in for the Unity engine: RectOffset and TextAnchor, the padding and alignment values that UI layout groups hold.
namespace UnityEngine
{
    [System.Serializable]
    public class RectOffset
    {
        public RectOffset() { }

        public int left { get; set; }
        public int right { get; set; }
        public int top { get; set; }
        public int bottom { get; set; }
        public int horizontal => left + right;
        public int vertical => top + bottom;
    }

    public enum TextAnchor
    {
        UpperLeft,
        UpperCenter,
        UpperRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        LowerLeft,
        LowerCenter,
        LowerRight
    }
}
