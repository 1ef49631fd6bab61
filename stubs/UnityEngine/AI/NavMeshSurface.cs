// Stand-in for the Unity engine: Unity.AI.Navigation's NavMeshSurface, a holder of its build settings; building is a no-op since every point is on the mesh.
using UnityEngine;

namespace Unity.AI.Navigation
{
    public enum CollectObjects
    {
        All = 0,
        Volume = 1,
        Children = 2,
        MarkedWithModifier = 3
    }

    public class NavMeshSurface : MonoBehaviour
    {
        public int agentTypeID { get; set; }
        public CollectObjects collectObjects { get; set; } = CollectObjects.All;
        public Vector3 size { get; set; } = new Vector3(10f, 10f, 10f);
        public Vector3 center { get; set; } = new Vector3(0f, 2f, 0f);
        public LayerMask layerMask { get; set; } = ~0;
        public int defaultArea { get; set; }
        public bool ignoreNavMeshAgent { get; set; } = true;
        public bool ignoreNavMeshObstacle { get; set; } = true;
        public bool overrideTileSize { get; set; }
        public int tileSize { get; set; } = 256;
        public bool overrideVoxelSize { get; set; }
        public float voxelSize { get; set; }
        public bool buildHeightMesh { get; set; }
        public bool hasNavMeshData { get; private set; }

        public void BuildNavMesh() => hasNavMeshData = true;

        public void AddData() => hasNavMeshData = true;

        public void RemoveData() => hasNavMeshData = false;
    }
}
