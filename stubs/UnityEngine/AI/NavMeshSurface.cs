// Stand-in for the Unity engine: Unity.AI.Navigation's NavMeshSurface, a holder of its build settings; building is a no-op since every point is on the mesh.
using UnityEngine;

namespace Unity.AI.Navigation
{

    public class NavMeshSurface : MonoBehaviour
    {
    }
}
