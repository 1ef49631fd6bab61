// Stand-in for the Unity engine: RectOffset and TextAnchor, the padding and alignment values that UI layout groups hold.
namespace UnityEngine
{
    [System.Serializable]
    public class RectOffset
    {
        public RectOffset() { }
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
