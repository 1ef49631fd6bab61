/*
 * Moves the player through a kinematic character motor that calls this class back as its
 * controller. Update turns camera-relative input into moveVector each frame. The motor's callbacks
 * then turn that into velocity, jumping, forced stops, knockback, footsteps, landing sounds,
 * standing up from a crouch and out-of-bounds falls. Other code drives the player through the
 * public static methods, which raise private static events handled by every instance subscribed in
 * Awake. Update and the motor callbacks share moveVector, the dash, stop and knockback timestamps,
 * jumpRequested and isCrouching.
 */
using System.Collections.Generic;
using EnemyLogic;
using HitDetection;
using PlayerActionLogic;
using StatusLogic;
using UnityEngine;
using UnityEngine.InputSystem;
using KinematicCharacterController;
using Colorful;

namespace PlayerLogic
{
    public class PlayerMovementController : MonoBehaviour, ICharacterController
    {
        [Header("Params")]
        [SerializeField] private float crouchHeightOffset = -0.15f;
        [SerializeField] private float crouchSpeedFactor = 0.5f;
        /// <summary>
        /// Seconds a dash lasts before multipliers; for example 0.25 with a caller multiplier of 2
        /// and the QuickStep perk gives 0.25 * 2 * 1.5 = 0.75 seconds.
        /// </summary>
        [SerializeField] private float baseDashDuration = 0.25f;
        [SerializeField] private float dashSpeedFactor = 2.5f;
        /// <summary>
        /// How far below lastGroundedYPos the character may drop before AfterCharacterUpdate treats
        /// it as having fallen out of bounds.
        /// </summary>
        [SerializeField] private float fallDeathDistance = 10f;
        [SerializeField] private float maxStableMoveSpeed = 10f;
        /// <summary>
        /// Ground velocity uses this as an exponential blend rate, 1 - exp(-15 * dt), about 0.22
        /// per step at 60 steps per second; air steering uses it as a linear gain.
        /// </summary>
        [SerializeField] private float stableMovementSharpness = 15f;
        /// <summary>
        /// In the air, velocity is divided by 1 + drag * dt each step; at 0.1 and 1/60 that is a
        /// factor of about 0.9983.
        /// </summary>
        [SerializeField] private float drag = 0.1f;
        /// <summary>
        /// Applied along CharacterUp after the existing vertical velocity is removed, so a jump
        /// always starts at this exact upward speed.
        /// </summary>
        [SerializeField] private float jumpSpeed = 1f;
        [SerializeField] private Vector3 gravity = new Vector3(0f, -30f, 0f);
        [SerializeField] private KinematicCharacterMotor kinematicCharacterMotor;
        [SerializeField] private StatusReceiverSlow statusReceiverSlow;
        [SerializeField] private Camera mainCamera;
        [SerializeField] private Transform crouchRoot;
        [SerializeField] private LensDistortionBlur lensDistortionBlur;
        /// <summary>
        /// Added to the halved capsule center when crouching.
        /// </summary>
        [SerializeField] private float crouchYOffset;
        [Header("Inputs")]
        [SerializeField] private InputActionReference moveActionReference;
        [SerializeField] private InputActionReference crouchActionReference;
        [Header("Sfx")]
        [SerializeField] private SfxGroup dashSfx;
        [SerializeField] private SfxGroup grassWalkSfx;
        [SerializeField] private SfxGroup floorWalkSfx;
        [SerializeField] private SfxGroup landSfx;

        /// <summary>
        /// Each static event starts with an empty handler, so the static trigger methods can invoke
        /// it without a null check even when no instance is subscribed.
        /// </summary>
        private static event System.Action<Vector3> WarpEvent = v => { };
        private static event System.Action<Vector3> KnockbackEvent = v => { };
        private static event System.Action<float> DashEvent = f => { };
        private static event System.Action<bool> ActivateEvent = b => { };
        private static event System.Action JumpEvent = () => { };
        private static event System.Action StopEvent = () => { };

        /// <summary>
        /// Added to velocity on every motor update for KnockbackDuration seconds after OnKnockback
        /// sets it.
        /// </summary>
        private Vector3 KnockbackVector { get; set; }

        /// <summary>
        /// -1 means not dashing; IsDashing just tests for a value above -1.
        /// </summary>
        private float dashTimestamp = -1f;
        /// <summary>
        /// -1 means no forced stop is running. It is measured in unscaled time, so the time scale
        /// does not stretch a stop.
        /// </summary>
        private float stopTimestamp = -1f;
        private bool isCrouching;
        private bool wasGrounded;
        private bool jumpRequested;
        /// <summary>
        /// Fixed buffer for the stand-up overlap query, so that query reports at most 8 colliders.
        /// </summary>
        private Collider[] probedColliders = new Collider[8];
        /// <summary>
        /// Colliders of tracked PlayerPassthrough instances, which IsColliderValidForCollisions
        /// makes the motor ignore.
        /// </summary>
        private readonly HashSet<Collider> playerPassthroughColliders = new HashSet<Collider>();
        private float dashDuration;
        /// <summary>
        /// Height of the last ground contact, refreshed by OnGroundHit and by warps; the fall check
        /// measures drops from here.
        /// </summary>
        private float lastGroundedYPos;
        /// <summary>
        /// Despite the name, this only records when the landing sound last played.
        /// </summary>
        private float lastGroundedTimestamp;
        private float lastStepTimestamp;
        private float knockbackTimestamp;
        private const float LandSfxCooldown = 0.5f;
        private const float StepInterval = 0.5f;
        private const float StopDuration = 0.1f;
        private const float KnockbackDuration = 0.25f;
        private Vector3 moveVector;
        /// <summary>
        /// Packed as (radius, height, center Y) to match SetCapsuleDimensions, not a position.
        /// </summary>
        private Vector3 standCapsuleDimensions;
        private Vector3 crouchCapsuleDimensions;
        public bool IsDashing => dashTimestamp > -1f;
        /// <summary>
        /// Air dashes skip gravity and may steer vertically, so they get their own branch in Update
        /// and UpdateVelocity.
        /// </summary>
        private bool IsAirDashing => !IsGrounded && IsDashing;
        public bool IsMoving => moveVector != Vector3.zero;
        private bool IsGrounded => kinematicCharacterMotor.GroundingStatus.FoundAnyGround;
        private bool CrouchInput => InputManager.OnButtonHeld(crouchActionReference);
        private float SlowFactor => statusReceiverSlow.SlowFactor;
        public KinematicCharacterMotor KinematicCharacterMotor => kinematicCharacterMotor;
        #region MonoBehaviour Methods
        private void Awake()
        {
            // The motor sends its simulation callbacks to whatever is assigned here, so this must
            // happen before the motor starts simulating.
            kinematicCharacterMotor.CharacterController = this;

            // Raise base capsule up 0.5 height to crouch base position
            float standRadius = kinematicCharacterMotor.Capsule.radius;
            float standHeight = kinematicCharacterMotor.Capsule.height;
            float standCenter = kinematicCharacterMotor.Capsule.center.y;
            standCapsuleDimensions = new Vector3(standRadius, standHeight, standCenter);
            // Halving both height and center keeps the capsule bottom in place: height 2, center 1
            // becomes height 1, center 0.5, and both have a bottom at 1 - 2/2 = 0.5 - 1/2 = 0.
            crouchCapsuleDimensions = standCapsuleDimensions;
            crouchCapsuleDimensions.y *= 0.5f;
            crouchCapsuleDimensions.z *= 0.5f;

            // Starts standing; Crouch switches between the two stored sizes later.
            kinematicCharacterMotor.SetCapsuleDimensions(standCapsuleDimensions.x, standCapsuleDimensions.y, standCapsuleDimensions.z);

            DashEvent += OnDash;
            WarpEvent += OnWarp;
            JumpEvent += OnJump;
            StopEvent += OnStop;
            ActivateEvent += OnActivate;
            KnockbackEvent += OnKnockback;
            PlayerBashController.BashHitboxCollisionEvent += OnBashHitboxCollision;

            // The add and remove callbacks keep playerPassthroughColliders in step with the live
            // PlayerPassthrough instances.
            InstanceTracker<PlayerPassthrough>.RegisterListener(OnPlayerPassthroughAdded, OnPlayerPassthroughRemoved);
        }

        private void OnDisable()
        {
            // Zeroes movement and clears any dash and its blur, so disabling through
            // Activate(false) leaves the character still.
            OnStop();
        }

        private void OnDestroy()
        {
            // The events are static and outlive this object, so every handler added in Awake is
            // removed here to stop calls into a destroyed instance.
            DashEvent -= OnDash;
            WarpEvent -= OnWarp;
            JumpEvent -= OnJump;
            StopEvent -= OnStop;
            ActivateEvent -= OnActivate;
            KnockbackEvent -= OnKnockback;
            PlayerBashController.BashHitboxCollisionEvent -= OnBashHitboxCollision;

            InstanceTracker<PlayerPassthrough>.UnregisterListener(OnPlayerPassthroughAdded, OnPlayerPassthroughRemoved);
        }

        private void Update()
        {
            // Ends a dash once its time runs out or input is released. When no dash is running,
            // dashTimestamp is -1, so this usually runs StopDash again, which only rewrites the
            // reset values.
            if (Time.time - dashTimestamp > dashDuration || !IsMoving)
            {
                StopDash();
            }

            PlayerIKController.SetMoving(IsMoving);

            // Update only enters a crouch; leaving it happens in AfterCharacterUpdate after
            // checking there is room to stand.
            if (!isCrouching && CrouchInput)
            {
                Crouch(true);
            }

            // Crouch Root
            var crouchOffset = isCrouching ? new Vector3(0f, crouchHeightOffset, 0f) : Vector3.zero;
            // Eases the visual root by about 10 * deltaTime of the remaining gap each frame
            // instead of snapping.
            crouchRoot.localPosition = Vector3.Lerp(crouchRoot.localPosition, crouchOffset, Time.deltaTime * 10f);

            var inputs = moveActionReference.action.ReadValue<Vector2>();
            // Clamping keeps diagonal input from being faster: (1, 1) becomes about (0.707, 0,
            // 0.707).
            Vector3 input = Vector3.ClampMagnitude(new Vector3(inputs.x, 0, inputs.y), 1.0f);
            Quaternion cameraHorizFacing = mainCamera.transform.rotation;
            Vector3 cameraPlanarDirection = Vector3.ProjectOnPlane(cameraHorizFacing * Vector3.forward, kinematicCharacterMotor.CharacterUp).normalized;

            // When the camera looks straight up or down, its forward projects to zero on the
            // ground plane, so the camera's up vector supplies the heading.
            if (cameraPlanarDirection.sqrMagnitude == 0)
            {
                cameraPlanarDirection = Vector3.ProjectOnPlane(cameraHorizFacing * Vector3.up, kinematicCharacterMotor.CharacterUp).normalized;
            }

            Quaternion cameraPlanarRotation = Quaternion.LookRotation(cameraPlanarDirection, kinematicCharacterMotor.CharacterUp);

            // An air dash follows the full camera rotation, so it can aim downward; any upward
            // part is removed below.
            if (IsAirDashing)
            {
                moveVector = mainCamera.transform.rotation * input;

                if (moveVector.y > 0f)
                {
                    moveVector.y = 0f;
                }
            }
            else
            {
                // Otherwise only the camera's horizontal heading turns the input.
                moveVector = cameraPlanarRotation * input;
            }
        }
        #endregion
        #region External Methods
        public void SetRootRotation(Quaternion rotation)
        {
            crouchRoot.rotation = rotation;
        }

        public Quaternion GetRootRotation()
        {
            return crouchRoot.rotation;
        }

        /// <summary>
        /// Only applies the capsule size; callers must check for room before un-crouching.
        /// </summary>
        private void Crouch(bool crouch)
        {
            isCrouching = crouch;

            if (isCrouching)
            {
                kinematicCharacterMotor.SetCapsuleDimensions(crouchCapsuleDimensions.x, crouchCapsuleDimensions.y, crouchCapsuleDimensions.z + crouchYOffset);
            }
            else
            {
                kinematicCharacterMotor.SetCapsuleDimensions(standCapsuleDimensions.x, standCapsuleDimensions.y, standCapsuleDimensions.z);
            }
        }

        public static void Jump() => JumpEvent();

        private void OnJump()
        {
            // The request is read and cleared in the next UpdateVelocity and only turns into a
            // jump if grounded then.
            if (!jumpRequested && !isCrouching)
            {
                jumpRequested = true;
            }
        }

        public static void Stop() => StopEvent();

        private void OnStop()
        {
            // UpdateVelocity forces zero velocity until StopDuration of unscaled time has passed
            // since this moment.
            stopTimestamp = Time.unscaledTime;
            moveVector = Vector3.zero;
            StopDash();
        }

        public static void Activate(bool activate) => ActivateEvent(activate);

        private void OnActivate(bool activate)
        {
            // Turning the component off stops Update from rebuilding moveVector and runs
            // OnDisable.
            enabled = activate;
        }

        public static void Dash(float durationMultiplier) => DashEvent(durationMultiplier);

        private void OnDash(float durationMultiplier)
        {
            // A new dash is ignored while one is running or while crouched.
            if (IsDashing || isCrouching)
            {
                return;
            }

            dashTimestamp = Time.time;
            dashSfx.Play(transform);

            // QuickStep uses some perk durability on each dash and lengthens it by half.
            if (Player.HasPerkType(PerkDataEquip.EquipPerkType.QuickStep))
            {
                Player.PlayerInventory.PerkUseDurability(PerkDataEquip.EquipPerkType.QuickStep, 0.1f);
                durationMultiplier *= 1.5f;
            }

            dashDuration = baseDashDuration * durationMultiplier;
            lensDistortionBlur.enabled = true;
        }

        public static void Knockback(Vector3 knockbackVector) => KnockbackEvent(knockbackVector);

        private void OnKnockback(Vector3 knockbackVector)
        {
            // A new knockback replaces the previous vector and restarts the timer instead of
            // stacking.
            KnockbackVector = knockbackVector;
            knockbackTimestamp = Time.time;
        }

        private void OnBashHitboxCollision(Collision collision, Hitbox hitbox, HitData hitData)
        {
            // Stop dash on enemy collision
            if (IsDashing && collision.gameObject.GetComponentInParent<EnemyHitReceiver>())
            {
                // Unlike StopDash, this also zeroes velocity for StopDuration, so the dash halts
                // right at the enemy.
                OnStop();
            }
        }

        private void StopDash()
        {
            dashTimestamp = -1f;
            lensDistortionBlur.enabled = false;
        }

        public static void Warp(Vector3 position) => WarpEvent(position);

        private void OnWarp(Vector3 position)
        {
            // Resetting the reference height to the target stops a warp to a lower spot from
            // counting as a fatal fall.
            lastGroundedYPos = position.y;
            kinematicCharacterMotor.SetPosition(position, true);
        }
        #endregion
        #region KCC Methods
        public void UpdateRotation(ref Quaternion currentRotation, float deltaTime)
        {
        }

        public void UpdateVelocity(ref Vector3 currentVelocity, float deltaTime)
        {
            // Crouching takes priority over dashing, because a crouch can begin while a dash is
            // still running.
            float speedFactor;

            if (isCrouching)
            {
                speedFactor = crouchSpeedFactor;
            }
            else if (IsDashing)
            {
                speedFactor = dashSpeedFactor;
            }
            else
            {
                speedFactor = 1f;
            }

            float maxMoveSpeed = GetMaxMovementSpeed(speedFactor);

            // Ground movement
            if (kinematicCharacterMotor.GroundingStatus.IsStableOnGround)
            {
                // Turns the current velocity to follow the ground surface while keeping its speed,
                // so slope changes don't bleed momentum.
                var velocity = kinematicCharacterMotor.GetDirectionTangentToSurface(currentVelocity, kinematicCharacterMotor.GroundingStatus.GroundNormal) * currentVelocity.magnitude;
                var rightVector = Vector3.Cross(moveVector, kinematicCharacterMotor.CharacterUp);
                // Crossing the ground normal with the input's right vector gives the input
                // direction laid along the slope, scaled by input strength and max speed.
                var targetVelocity = Vector3.Cross(kinematicCharacterMotor.GroundingStatus.GroundNormal, rightVector).normalized * moveVector.magnitude * maxMoveSpeed;
                currentVelocity = Vector3.Lerp(velocity, targetVelocity, 1 - Mathf.Exp(-stableMovementSharpness * deltaTime));
            }
            // Air movement
            else
            {
                if (moveVector.sqrMagnitude > 0f)
                {
                    Vector3 targetMovementVelocity = moveVector * maxMoveSpeed;

                    // Prevent climbing on un-stable slopes with air movement
                    if (kinematicCharacterMotor.GroundingStatus.FoundAnyGround)
                    {
                        Vector3 perpenticularObstructionNormal = Vector3.Cross(Vector3.Cross(kinematicCharacterMotor.CharacterUp, kinematicCharacterMotor.GroundingStatus.GroundNormal), kinematicCharacterMotor.CharacterUp).normalized;
                        targetMovementVelocity = Vector3.ProjectOnPlane(targetMovementVelocity, perpenticularObstructionNormal);
                    }

                    Vector3 velocityDiff;
                    if (IsAirDashing)
                    {
                        velocityDiff = targetMovementVelocity - currentVelocity;
                    }
                    else
                    {
                        // Normal air steering ignores the gravity axis, so input never slows a
                        // fall; an air dash steers on all axes.
                        velocityDiff = Vector3.ProjectOnPlane(targetMovementVelocity - currentVelocity, gravity);
                    }

                    // Linear gain: at sharpness 15 and a 1/60 second step, a quarter of the gap to
                    // the target closes each step.
                    currentVelocity += velocityDiff * stableMovementSharpness * deltaTime;
                }
                // Movement against wall while in air
                else
                {
                    // With no air input, world X and Z velocity fade toward zero while vertical
                    // velocity is kept.
                    var velocity = currentVelocity;
                    var targetVelocity = velocity;
                    targetVelocity.x = 0;
                    targetVelocity.z = 0;
                    currentVelocity = Vector3.Lerp(velocity, targetVelocity, 1 - Mathf.Exp(-stableMovementSharpness * deltaTime));
                }

                // Gravity
                if (!IsAirDashing)
                {
                    currentVelocity += gravity * deltaTime;
                }

                // Drag
                currentVelocity *= (1f / (1f + (drag * deltaTime)));
            }

            // Uses FoundAnyGround rather than stable ground, so a jump also works from steep
            // slopes.
            if (jumpRequested && IsGrounded)
            {
                // Start by canceling out the vertical component of our velocity
                var up = kinematicCharacterMotor.CharacterUp;
                // Ungrounding for 0.1 seconds stops the motor from snapping the character back
                // onto the ground on the next step.
                kinematicCharacterMotor.ForceUnground(0.1f);

                // Then, add the jumpSpeed value upwards
                currentVelocity += up * jumpSpeed - Vector3.Project(currentVelocity, kinematicCharacterMotor.CharacterUp);
            }

            // A forced stop overrides all the velocity built above, but knockback is added
            // afterwards and still applies during a stop.
            if (stopTimestamp > -1f)
            {
                currentVelocity = Vector3.zero;
                if (Time.unscaledTime - stopTimestamp > StopDuration)
                {
                    stopTimestamp = -1f;
                }
            }

            if (Time.time - knockbackTimestamp < KnockbackDuration)
            {
                currentVelocity += KnockbackVector;
            }

            // Cleared even when not grounded, so a jump pressed in the air is dropped rather than
            // buffered.
            jumpRequested = false;

            // The step interval shrinks as speed rises: at a max speed of 10 the threshold is 0.5
            // / 10 = 0.05 seconds.
            if (IsGrounded && IsMoving && Time.time - lastStepTimestamp > 0.5f / maxMoveSpeed)
            {
                // With no level key the type is the enum default, which picks grass sounds below;
                // a secret room always counts as Dungeon.
                var areaLevelType = GameSession.CurrentLevelProgressKey ? GameSession.CurrentLevelProgressKey.LevelType : default(LevelProgressKey.AreaLevelType);

                if (SecretRoom.Instance)
                {
                    areaLevelType = LevelProgressKey.AreaLevelType.Dungeon;
                }

                if (areaLevelType == default(LevelProgressKey.AreaLevelType) || areaLevelType == LevelProgressKey.AreaLevelType.Forest)
                {
                    grassWalkSfx.Play(transform.position);
                }
                else
                {
                    floorWalkSfx.Play(transform.position);
                }

                lastStepTimestamp = Time.time;
            }
        }

        public void BeforeCharacterUpdate(float deltaTime)
        {
        }

        public void PostGroundingUpdate(float deltaTime)
        {
            // Landing transition
            if (IsGrounded && !wasGrounded)
            {
                if (Time.time - lastGroundedTimestamp > LandSfxCooldown)
                {
                    landSfx.Play(transform.position);
                    lastGroundedTimestamp = Time.time;
                }
            }

            // Remembered for detecting the landing edge on the next update.
            wasGrounded = IsGrounded;
        }

        public void AfterCharacterUpdate(float deltaTime)
        {
            // Tries the standing capsule at the current position; if anything overlaps it,
            // Crouch(true) puts the crouch capsule back in the same update.
            if (!CrouchInput && isCrouching)
            {
                // Check for overlaps against standing collider to see if standing up is possible
                kinematicCharacterMotor.SetCapsuleDimensions(standCapsuleDimensions.x, standCapsuleDimensions.y, standCapsuleDimensions.z);
                var overlapCount = kinematicCharacterMotor.CharacterCollisionsOverlap(kinematicCharacterMotor.TransientPosition, kinematicCharacterMotor.TransientRotation, probedColliders, 0f, false);
                var standUpPossible = overlapCount <= 0;

                Crouch(!standUpPossible);
            }

            // Only a drop counts: with the last ground at 5 and the character now at -6 the drop
            // is 11, above the default limit of 10.
            float yPos = kinematicCharacterMotor.TransientPosition.y;
            float yDifference = Mathf.Abs(lastGroundedYPos - yPos);

            // Death by falling out of bounds
            if (lastGroundedYPos > yPos && yDifference > fallDeathDistance)
            {
                // Exit secret room from bottomless fall
                if (SecretRoom.Instance)
                {
                    // Falling in a secret room leaves it, breaks armor or a weapon and removes 10%
                    // of essence rounded down (57 essence loses 5), then returns without damage.
                    SecretRoom.Instance.ExitSecretRoom();
                    SecretPortal.EnterPortal();
                    Player.BreakArmorOrWeapon();
                    Player.PlayerInventory.AddEssence(-Mathf.FloorToInt(PlayerInventory.Essence * 0.1f));

                    return;
                }

                // An instant-kill hit used when no warp point can be found on the last tile
                // entered.
                var hitData = new HitData() { SourceName = "Fall", InstantKill = true };
                var lastTile = Player.GetLastPlayerTileEntered();

                if (lastTile)
                {
                    Transform warpTransform = null;
                    var forwardOffset = 1f;
                    var entranceDoorway = lastTile.GetEntranceDoorway();
                    var playerSpawn = lastTile.GetComponentInChildren<PlayerSpawn>(true);

                    // Prioritize doorway for legacy reasons (older prefabs do not have all player spawns above the current level)
                    if (entranceDoorway)
                    {
                        warpTransform = entranceDoorway.transform;
                        // With a doorway, the camera is turned to face against the doorway's
                        // forward, but the warp position still moves along its unflipped forward.
                        forwardOffset *= -1f;
                    }
                    // Use player spawn as reference if available
                    else if (playerSpawn)
                    {
                        warpTransform = playerSpawn.transform;
                    }

                    if (warpTransform)
                    {
                        SecretPortal.EnterPortal();

                        // Warp to position a small distance in the direction of the lastTile
                        var warpDirection = warpTransform.forward;
                        Player.PlayerCam.transform.forward = warpDirection * forwardOffset;
                        Warp(warpTransform.position + warpDirection * StopDuration);
                        CameraLook.ResetRotationValues();
                    }
                    else
                    {
                        Player.TakeDamage(hitData);
                    }
                }
                else
                {
                    Player.TakeDamage(hitData);
                }
            }
        }

        public bool IsColliderValidForCollisions(Collider coll)
        {
            // Returning false makes the motor ignore this collider, so the player passes through
            // it.
            return !playerPassthroughColliders.Contains(coll);
        }

        public void OnGroundHit(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, ref HitStabilityReport hitStabilityReport)
        {
            // Each ground contact refreshes the reference height for the fall-death check.
            lastGroundedYPos = kinematicCharacterMotor.TransientPosition.y;
        }

        public void OnMovementHit(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, ref HitStabilityReport hitStabilityReport)
        {

        }

        public void ProcessHitStabilityReport(Collider hitCollider, Vector3 hitNormal, Vector3 hitPoint, Vector3 atCharacterPosition, Quaternion atCharacterRotation, ref HitStabilityReport hitStabilityReport)
        {
        }

        public void OnDiscreteCollisionDetected(Collider hitCollider)
        {
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Every factor multiplies the last: for example, at base 10 with all other factors at 1, a
        /// guard break and a readied attack give 10 * 0.5 * 0.75 = 3.75.
        /// </summary>
        private float GetMaxMovementSpeed(float speedFactor)
        {
            float maxMoveSpeed = maxStableMoveSpeed;
            maxMoveSpeed *= speedFactor;

            float percentMoveSpeed = MathFormulas.AdditivePercentMultiplier(Player.PlayerStats.SpeedConverted);
            maxMoveSpeed *= percentMoveSpeed;

            // EscapeArtist makes slow effects have no effect on speed.
            var slowFactor = Player.HasPerkType(PerkDataEquip.EquipPerkType.EscapeArtist) ? 1f : SlowFactor;
            maxMoveSpeed *= slowFactor;

            if (PlayerActionController.InAction<PlayerActionGuardBreak>())
            {
                maxMoveSpeed *= 0.5f;
            }

            if (TestModeController.TestMode)
            {
                maxMoveSpeed *= TestModeController.TestModeSpeedMultiplier;
            }

            // Applied on every call, not only in some states.
            maxMoveSpeed *= ScareController.HorrifiedSpeedMultiplier;

            var attackAction = PlayerActionController.GetActiveAction<PlayerActionAttack>();
            var blockAction = PlayerActionController.GetActiveAction<PlayerActionBlock>();
            bool readyingAttack = attackAction != null && attackAction.ReadyingAttack;
            bool longHold = blockAction != null && blockAction.LongHold;

            // Readying an attack and holding a block for a long time share one 0.75 penalty, which
            // applies once even when both are true.
            if (readyingAttack || longHold)
            {
                maxMoveSpeed *= 0.75f;
            }

            if (PlayerActionController.InWhirlwind)
            {
                maxMoveSpeed *= 1.5f;
            }

            if (Player.SpecialAbility.IsActive<SpecialAbilities.Vanish>())
            {
                maxMoveSpeed *= 1.5f;
            }
            
            return maxMoveSpeed;
        }

        private void OnPlayerPassthroughAdded(PlayerPassthrough playerPassthrough)
        {
            // The set ignores duplicates, so adding the same collider twice has no extra effect.
            playerPassthroughColliders.Add(playerPassthrough.MyCollider);
        }

        private void OnPlayerPassthroughRemoved(PlayerPassthrough playerPassthrough)
        {
            playerPassthroughColliders.Remove(playerPassthrough.MyCollider);
        }
        #endregion
    }
}
