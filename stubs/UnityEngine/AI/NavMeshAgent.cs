// Stand-in for the Unity engine: NavMeshAgent, which keeps its destination and each frame moves its transform straight toward it at its speed.
namespace UnityEngine.AI
{
    public sealed class NavMeshAgent : Behaviour
    {
        private Vector3 m_Destination;
        private bool m_HasPath;
        private Vector3 m_Velocity;
        private Vector3 m_NextPosition;
        private bool m_NextPositionSet;
        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public bool isStopped { get; set; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int areaMask { get; set; } = NavMesh.AllAreas;
        public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;

        /// <summary>The whole world is on the mesh, so the agent is on it while enabled.</summary>
        public bool isOnNavMesh => enabled;

        public Vector3 velocity
        {
            get => m_Velocity;
            // Setting velocity does not move the agent and Update overwrites it, unlike Unity,
            // where a set velocity drives the agent.
            set => m_Velocity = value;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) =>
            NavMesh.CalculatePath(transform.position, targetPosition, areaMask, path);

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            m_NextPosition = newPosition;
            m_NextPositionSet = false;
            return true;
        }

        // Straight toward the destination at speed, facing the way it moves; arrives at the stopping distance.
        private void Update()
        {
            m_NextPositionSet = false;
            if (!m_HasPath || isStopped)
            {
                m_Velocity = Vector3.zero;
                return;
            }
            float deltaTime = Time.deltaTime;
            Vector3 position = transform.position;
            Vector3 toTarget = m_Destination - position;
            float distance = toTarget.magnitude;
            // Full speed from the first frame and an instant turn, unlike Unity, which applies
            // acceleration and angularSpeed.
            float travel = Mathf.Min(speed * deltaTime, Mathf.Max(0f, distance - stoppingDistance));
            if (travel <= 0f || deltaTime <= 0f)
            {
                m_Velocity = Vector3.zero;
                return;
            }
            Vector3 direction = toTarget / distance;
            Vector3 step = direction * travel;
            m_Velocity = step / deltaTime;
            if (updatePosition)
            {
                transform.position = position + step;
            }
            if (updateRotation)
            {
                Vector3 flat = new Vector3(direction.x, 0f, direction.z);
                if (flat.sqrMagnitude > 0f)
                {
                    transform.rotation = Quaternion.LookRotation(flat, Vector3.up);
                }
            }
        }
    }
}
