// Stand-in for the Unity engine: NavMeshObstacle, a holder of its shape and carving settings; nothing is carved.
namespace UnityEngine.AI
{
    public sealed class NavMeshObstacle : Behaviour
    {
    }
}
