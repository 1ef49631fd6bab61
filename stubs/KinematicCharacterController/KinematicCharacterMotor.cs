// Stand-in for Kinematic Character Controller: the character motor; each FixedUpdate it calls its ICharacterController's callbacks and moves the transform by the velocity it is given. Ground is a flat, stable floor at the height of the last warp or landing; no collision response.
using UnityEngine;

namespace KinematicCharacterController
{
    public class KinematicCharacterMotor : MonoBehaviour
    {
        /// <summary>Skin kept between the character and what it touches; overlap tests shrink the capsule by it.</summary>
        public const float CollisionOffset = 0.01f;

        public float CapsuleRadius = 0.5f;
        public float CapsuleHeight = 2f;
        public float CapsuleYOffset = 1f;

        public ICharacterController CharacterController;
        public CharacterGroundingReport GroundingStatus;
        public CharacterGroundingReport LastGroundingStatus;

        [SerializeField] private CapsuleCollider capsule;
        private float groundHeight;
        private float mustUngroundTime;
        private bool initialized;

        /// <summary>The motor's capsule: the CapsuleCollider on this object, added with the motor's dimensions if missing.</summary>
        public CapsuleCollider Capsule
        {
            get
            {
                if (capsule == null)
                {
                    capsule = GetComponent<CapsuleCollider>();
                    if (capsule == null)
                    {
                        capsule = gameObject.AddComponent<CapsuleCollider>();
                        SetCapsuleDimensions(CapsuleRadius, CapsuleHeight, CapsuleYOffset);
                    }
                }
                return capsule;
            }
        }

        public Vector3 TransientPosition { get; private set; }
        public Quaternion TransientRotation { get; private set; } = Quaternion.identity;
        public Vector3 BaseVelocity { get; set; }
        public Vector3 CharacterUp => TransientRotation * Vector3.up;

        private void OnValidate()
        {
            _ = Capsule;
        }

        private void Awake()
        {
            _ = Capsule;
            SyncFromTransform();
        }

        private void SyncFromTransform()
        {
            if (!initialized)
            {
                groundHeight = transform.position.y;
                initialized = true;
            }
            TransientPosition = transform.position;
            TransientRotation = transform.rotation;
        }

        public void SetCapsuleDimensions(float radius, float height, float yOffset)
        {
            CapsuleRadius = radius;
            CapsuleHeight = height;
            CapsuleYOffset = yOffset;
            Capsule.radius = radius;
            Capsule.height = height;
            Capsule.center = new Vector3(0f, yOffset, 0f);
        }

        /// <summary>Moves the character at once; the floor is taken to be at the new height.</summary>
        public void SetPosition(Vector3 position, bool bypassInterpolation = true)
        {
            // bypassInterpolation is ignored, because this stub interpolates nothing.
            TransientPosition = position;
            transform.position = position;
            groundHeight = position.y;
            initialized = true;
        }

        public void ForceUnground(float time = 0.1f)
        {
            mustUngroundTime = time;
        }

        public Vector3 GetDirectionTangentToSurface(Vector3 direction, Vector3 surfaceNormal)
        {
            Vector3 directionRight = Vector3.Cross(direction, CharacterUp);
            return Vector3.Cross(surfaceNormal, directionRight).normalized;
        }

        /// <summary>
        /// Solid colliders whose bounds meet the capsule (as a box, shrunk by CollisionOffset, plus inflate) at the
        /// given pose, leaving out this character's own colliders and those its controller rejects.
        /// </summary>
        public int CharacterCollisionsOverlap(Vector3 position, Quaternion rotation, Collider[] overlappedColliders, float inflate = 0f, bool acceptOnlyStableGroundLayer = false)
        {
            Vector3 center = position + rotation * Capsule.center;
            float radius = Capsule.radius + inflate - CollisionOffset;
            float halfHeight = Mathf.Max(Capsule.height * 0.5f, Capsule.radius) + inflate - CollisionOffset;
            // A box over every layer replaces the library's capsule test over its collidable
            // layers, and acceptOnlyStableGroundLayer is ignored, whereas the library then narrows
            // the query to stable ground layers.
            Collider[] hits = Physics.OverlapBox(center, new Vector3(radius, halfHeight, radius), rotation, ~0, QueryTriggerInteraction.Ignore);

            int count = 0;
            foreach (Collider hit in hits)
            {
                if (count >= overlappedColliders.Length)
                {
                    break;
                }
                if (hit == null || hit.transform == transform || hit.transform.IsChildOf(transform))
                {
                    continue;
                }
                if (CharacterController != null && !CharacterController.IsColliderValidForCollisions(hit))
                {
                    continue;
                }
                overlappedColliders[count++] = hit;
            }

            return count;
        }

        /// <summary>
        /// The library drives motors from KinematicCharacterSystem through UpdatePhase1 and
        /// UpdatePhase2, but here each motor runs both phases in its own FixedUpdate.
        /// </summary>
        private void FixedUpdate()
        {
            if (CharacterController == null)
            {
                return;
            }

            float deltaTime = Time.fixedDeltaTime;
            SyncFromTransform();

            // Phase 1: grounding.
            CharacterController.BeforeCharacterUpdate(deltaTime);

            LastGroundingStatus = GroundingStatus;
            GroundingStatus = new CharacterGroundingReport { GroundNormal = CharacterUp };
            if (mustUngroundTime > 0f)
            {
                mustUngroundTime -= deltaTime;
            }
            else if (TransientPosition.y <= groundHeight)
            {
                TransientPosition = new Vector3(TransientPosition.x, groundHeight, TransientPosition.z);
                GroundingStatus.FoundAnyGround = true;
                GroundingStatus.IsStableOnGround = true;
                GroundingStatus.GroundPoint = TransientPosition;

                if (!LastGroundingStatus.IsStableOnGround)
                {
                    BaseVelocity = Vector3.ProjectOnPlane(BaseVelocity, CharacterUp);
                }

                var report = new HitStabilityReport { IsStable = true };
                // The collider is passed as null because this floor has no collider, while the
                // library passes the collider it hit.
                CharacterController.OnGroundHit(null, CharacterUp, TransientPosition, ref report);
            }

            // OnMovementHit, ProcessHitStabilityReport and OnDiscreteCollisionDetected are never
            // called here, since no movement is swept against colliders.
            CharacterController.PostGroundingUpdate(deltaTime);

            // Phase 2: rotation, velocity and movement.
            Quaternion rotation = TransientRotation;
            CharacterController.UpdateRotation(ref rotation, deltaTime);
            TransientRotation = rotation;

            Vector3 velocity = BaseVelocity;
            CharacterController.UpdateVelocity(ref velocity, deltaTime);
            if (GroundingStatus.IsStableOnGround && mustUngroundTime <= 0f)
            {
                velocity = Vector3.ProjectOnPlane(velocity, CharacterUp);
            }
            BaseVelocity = velocity;

            Vector3 position = TransientPosition + velocity * deltaTime;
            if (mustUngroundTime <= 0f && position.y < groundHeight)
            {
                position.y = groundHeight;
            }
            TransientPosition = position;

            CharacterController.AfterCharacterUpdate(deltaTime);

            transform.position = TransientPosition;
            transform.rotation = TransientRotation;
        }
    }
}
