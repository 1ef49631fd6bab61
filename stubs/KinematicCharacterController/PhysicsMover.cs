// Stand-in for Kinematic Character Controller: a moving platform body; each FixedUpdate it asks its IMoverController for a goal pose and moves there.
using UnityEngine;

namespace KinematicCharacterController
{
    public class PhysicsMover : MonoBehaviour
    {
        public IMoverController MoverController;

        public Vector3 TransientPosition { get; private set; }
        public Quaternion TransientRotation { get; private set; }

        private void FixedUpdate()
        {
            if (MoverController == null)
            {
                return;
            }

            MoverController.UpdateMovement(out Vector3 goalPosition, out Quaternion goalRotation, Time.fixedDeltaTime);
            TransientPosition = goalPosition;
            TransientRotation = goalRotation;
            transform.position = goalPosition;
            transform.rotation = goalRotation;
        }
    }
}
