// Stand-in for the Unity engine: the KeyCode values the game names (Unity's numbers), and the mouse buttons.
namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Backspace = 8,
        Minus = 45,
        Slash = 47,
        Equals = 61,
        B = 98,
        H = 104,
        I = 105,
        J = 106,
        K = 107,
        L = 108,
        M = 109,
        N = 110,
        O = 111,
        P = 112,
        Y = 121,
        Z = 122,
        Delete = 127,
        F1 = 282,
        F2 = 283,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        Mouse0 = 323,
        Mouse1 = 324,
        Mouse2 = 325,
        Mouse3 = 326,
        Mouse4 = 327,
        Mouse5 = 328,
        Mouse6 = 329
    }
}
