// Stand-in for Low Poly Water: the animated water component, an empty behaviour whose enabled state the game sets.
using UnityEngine;

namespace LowPolyWater
{
    public class LowPolyWater : MonoBehaviour
    {
    }
}
