// Stand-in for the Unity engine: NavMeshAgent, which keeps its destination and each frame moves its transform straight toward it at its speed.
namespace UnityEngine.AI
{
    public sealed class NavMeshAgent : Behaviour
    {
        private Vector3 m_Destination;
        private bool m_HasPath;
        private NavMeshPath m_Path = new NavMeshPath();
        private Vector3 m_Velocity;
        private Vector3 m_NextPosition;
        private bool m_NextPositionSet;

        public int agentTypeID { get; set; }
        public float speed { get; set; } = 3.5f;
        public float angularSpeed { get; set; } = 120f;
        public float acceleration { get; set; } = 8f;
        public float stoppingDistance { get; set; }
        public bool autoBraking { get; set; } = true;
        public bool autoRepath { get; set; } = true;
        public bool autoTraverseOffMeshLink { get; set; } = true;
        public bool isStopped { get; set; }
        public bool updatePosition { get; set; } = true;
        public bool updateRotation { get; set; } = true;
        public bool updateUpAxis { get; set; } = true;
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float baseOffset { get; set; }
        public int areaMask { get; set; } = NavMesh.AllAreas;
        public int avoidancePriority { get; set; } = 50;
        public ObstacleAvoidanceType obstacleAvoidanceType { get; set; } = ObstacleAvoidanceType.HighQualityObstacleAvoidance;

        /// <summary>The whole world is on the mesh, so the agent is on it while enabled.</summary>
        public bool isOnNavMesh => enabled;
        public bool isOnOffMeshLink => false;
        public bool pathPending => false;
        public bool isPathStale => false;
        public bool hasPath => m_HasPath;
        public NavMeshPathStatus pathStatus => m_HasPath ? NavMeshPathStatus.PathComplete : NavMeshPathStatus.PathInvalid;
        public Vector3 pathEndPosition => m_HasPath ? m_Destination : transform.position;
        public Vector3 steeringTarget => m_HasPath ? m_Destination : transform.position;

        public Vector3 destination
        {
            get => m_HasPath ? m_Destination : transform.position;
            set => SetDestination(value);
        }

        public Vector3 nextPosition
        {
            get => m_NextPositionSet ? m_NextPosition : transform.position;
            set
            {
                m_NextPosition = value;
                m_NextPositionSet = true;
                if (updatePosition)
                {
                    transform.position = value;
                }
            }
        }

        public float remainingDistance => m_HasPath ? Vector3.Distance(transform.position, m_Destination) : 0f;

        public Vector3 velocity
        {
            get => m_Velocity;
            set => m_Velocity = value;
        }

        public Vector3 desiredVelocity
        {
            get
            {
                if (!m_HasPath || isStopped)
                {
                    return Vector3.zero;
                }
                Vector3 toTarget = m_Destination - transform.position;
                return toTarget.magnitude <= stoppingDistance ? Vector3.zero : toTarget.normalized * speed;
            }
        }

        public NavMeshPath path
        {
            get
            {
                var copy = new NavMeshPath();
                copy.m_Corners = m_Path.corners;
                copy.status = m_Path.status;
                return copy;
            }
            set => SetPath(value);
        }

        public bool SetDestination(Vector3 target)
        {
            m_Destination = target;
            m_HasPath = true;
            m_Path.SetStraight(transform.position, target);
            return true;
        }

        public bool SetPath(NavMeshPath path)
        {
            Vector3[] corners = path.corners;
            if (corners.Length == 0)
            {
                ResetPath();
                return false;
            }
            return SetDestination(corners[corners.Length - 1]);
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path) =>
            NavMesh.CalculatePath(transform.position, targetPosition, areaMask, path);

        public void ResetPath()
        {
            m_HasPath = false;
            m_Path.ClearCorners();
        }

        public bool Warp(Vector3 newPosition)
        {
            transform.position = newPosition;
            m_NextPosition = newPosition;
            m_NextPositionSet = false;
            return true;
        }

        public void Move(Vector3 offset)
        {
            if (updatePosition)
            {
                transform.position += offset;
            }
        }

        public void Stop() => isStopped = true;

        public void Resume() => isStopped = false;

        public bool Raycast(Vector3 targetPosition, out NavMeshHit hit) => NavMesh.Raycast(transform.position, targetPosition, out hit, areaMask);

        public bool SamplePathPosition(int areaMask, float maxDistance, out NavMeshHit hit) =>
            NavMesh.SamplePosition(transform.position, out hit, maxDistance, areaMask);

        public bool FindClosestEdge(out NavMeshHit hit) => NavMesh.FindClosestEdge(transform.position, out hit, areaMask);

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
