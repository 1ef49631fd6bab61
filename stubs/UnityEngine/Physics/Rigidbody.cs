// Stand-in for the Unity engine: Rigidbody as a holder of its settings and velocity; forces only change the stored velocity, nothing is simulated.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    [System.Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        private bool sleeping;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public RigidbodyConstraints constraints { get; set; }

        public bool freezeRotation
        {
            get => (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation;
            set => constraints = value ? constraints | RigidbodyConstraints.FreezeRotation : constraints & ~RigidbodyConstraints.FreezeRotation;
        }
        /// <summary>
        /// Sets the rotation at once, whereas Unity applies MoveRotation during the next physics
        /// step.
        /// </summary>
        public void MoveRotation(Quaternion rot) => transform.rotation = rot;

        public void Sleep() => sleeping = true;

        private static Vector3 Change(Vector3 force, ForceMode mode, float m)
        {
            float dt = Time.fixedDeltaTime;
            float invMass = m > 0f ? 1f / m : 0f;
            switch (mode)
            {
                case ForceMode.Force: return force * (invMass * dt);
                case ForceMode.Acceleration: return force * dt;
                case ForceMode.Impulse: return force * invMass;
                default: return force;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            velocity += Change(force, mode, mass);
            sleeping = false;
        }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (isKinematic) return;
            // Divides the torque by mass, whereas Unity turns torque into spin through the body's
            // inertia tensor.
            angularVelocity += Change(torque, mode, mass);
            sleeping = false;
        }
    }
}
