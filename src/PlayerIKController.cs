/*
 * Drives two animators for the player: ikAnimator animates a hierarchy of target transforms, and
 * rigAnimator's IK pass pins the rig's hands, feet, elbows and knees to those targets. Equipping a
 * weapon resets the targets to their awake poses, parents the weapon parts to the hand sockets,
 * picks rigAnimator's idle state and copies the weapon's clip overrides onto one reused override
 * controller for ikAnimator. ProcessAwake must run first, since it builds that controller, records
 * where the left-hand target sits and snapshots every IK transform's local pose. Static wrappers
 * forward to the singleton and do nothing when no instance exists. Update re-equips the current
 * weapon whenever the RoundhouseKick perk is gained or lost.
 */
using System;
using System.Collections.Generic;
using PlayerLogic;
using UnityEngine;

public class PlayerIKController : ProtectedSingletonBehavior<PlayerIKController>
{
    [SerializeField] private Animator ikAnimator;
    [SerializeField] private Animator rigAnimator;
    [SerializeField] private AnimatorOverrideController unarmedAnimatorOverride;
    [SerializeField] private AnimationClip roundhouseKickAnimation;
    
    [SerializeField] private Transform equipmentRoot;
    
    [SerializeField] private Transform rightHandSocket;
    [SerializeField] private Transform rightHandAnimTarget;
    [SerializeField] private Transform rightHandIKTarget;
    [SerializeField] private Transform rightElbowIKTarget;
    [SerializeField] private Transform rightFootIKTarget;
    [SerializeField] private Transform rightKneeIKTarget;
    
    [SerializeField] private Transform leftHandSocket;
    [SerializeField] private Transform leftHandAnimTarget;
    [SerializeField] private Transform leftHandIKTarget;
    [SerializeField] private Transform leftElbowIKTarget;
    [SerializeField] private Transform leftFootIKTarget;
    [SerializeField] private Transform leftKneeIKTarget;
    
    /// <summary>
    /// Starts with an empty handler, so Invoke is safe with no subscribers; it passes the shared
    /// ikAnimatorOverride each time overrides are applied.
    /// </summary>
    public static event Action<AnimatorOverrideController> AnimatorOverrideEvent = _ => { };
    
    private static readonly int MovingHash = Animator.StringToHash("Moving");
    
    /// <summary>
    /// Saved so DoReattachLeftHandToRoot can put the left-hand target back in its original slot
    /// under ikRoot.
    /// </summary>
    private int leftHandSiblingIndex;
    
    /// <summary>
    /// The perk state seen on the previous Update, compared against the current one to detect a
    /// change.
    /// </summary>
    private bool hasRoundhouseKick;
    
    /// <summary>
    /// Created once in ProcessAwake; later equips rewrite its overrides instead of creating a new
    /// controller.
    /// </summary>
    private AnimatorOverrideController ikAnimatorOverride;
    private WeaponContainer currentWeaponContainer;

    private Transform ikRoot;
    private Transform rigRoot;
    
    protected override void ProcessAwake()
    {
        ikAnimatorOverride = new AnimatorOverrideController(ikAnimator.runtimeAnimatorController);
        
        leftHandSiblingIndex = leftHandAnimTarget.GetSiblingIndex();
        // Captured before any reparenting, while the left-hand target still sits under its
        // original parent.
        ikRoot = leftHandAnimTarget.parent;
        
        rigRoot = rigAnimator.transform.parent;
        
        // Records the starting local pose of ikRoot and its active descendants, plus rigRoot, for
        // ResetIKTargets to restore.
        foreach (var ikTransform in ikRoot.GetComponentsInChildren<Transform>())
        {
            ikTransformData.Add(new IKTransformData(ikTransform));
        }
        ikTransformData.Add(new IKTransformData(rigRoot));
    }
    
    /// <summary>
    /// Gives every limb goal and hint a weight of 1, so hands and feet take the targets' exact
    /// world position and rotation and elbows and knees bend toward their hint targets. layerIndex
    /// is ignored, so every IK pass uses the same targets.
    /// </summary>
    private void OnAnimatorIK(int layerIndex)
    {
        rigAnimator.SetIKPositionWeight(AvatarIKGoal.RightHand, 1f);
        rigAnimator.SetIKRotationWeight(AvatarIKGoal.RightHand, 1f);
        rigAnimator.SetIKPosition(AvatarIKGoal.RightHand, rightHandIKTarget.position);
        rigAnimator.SetIKRotation(AvatarIKGoal.RightHand, rightHandIKTarget.rotation);
        rigAnimator.SetIKHintPositionWeight(AvatarIKHint.RightElbow, 1f);
        rigAnimator.SetIKHintPosition(AvatarIKHint.RightElbow, rightElbowIKTarget.position);
        
        rigAnimator.SetIKPositionWeight(AvatarIKGoal.RightFoot, 1f);
        rigAnimator.SetIKRotationWeight(AvatarIKGoal.RightFoot, 1f);
        rigAnimator.SetIKPosition(AvatarIKGoal.RightFoot, rightFootIKTarget.position);
        rigAnimator.SetIKRotation(AvatarIKGoal.RightFoot, rightFootIKTarget.rotation);
        rigAnimator.SetIKHintPositionWeight(AvatarIKHint.RightKnee, 1f);
        rigAnimator.SetIKHintPosition(AvatarIKHint.RightKnee, rightKneeIKTarget.position);
        
        rigAnimator.SetIKPositionWeight(AvatarIKGoal.LeftHand, 1f);
        rigAnimator.SetIKRotationWeight(AvatarIKGoal.LeftHand, 1f);
        rigAnimator.SetIKPosition(AvatarIKGoal.LeftHand, leftHandIKTarget.position);
        rigAnimator.SetIKRotation(AvatarIKGoal.LeftHand, leftHandIKTarget.rotation);
        rigAnimator.SetIKHintPositionWeight(AvatarIKHint.LeftElbow, 1f);
        rigAnimator.SetIKHintPosition(AvatarIKHint.LeftElbow, leftElbowIKTarget.position);
        
        rigAnimator.SetIKPositionWeight(AvatarIKGoal.LeftFoot, 1f);
        rigAnimator.SetIKRotationWeight(AvatarIKGoal.LeftFoot, 1f);
        rigAnimator.SetIKPosition(AvatarIKGoal.LeftFoot, leftFootIKTarget.position);
        rigAnimator.SetIKRotation(AvatarIKGoal.LeftFoot, leftFootIKTarget.rotation);
        rigAnimator.SetIKHintPositionWeight(AvatarIKHint.LeftKnee, 1f);
        rigAnimator.SetIKHintPosition(AvatarIKHint.LeftKnee, leftKneeIKTarget.position);
    }
    
    private void Update()
    {
        bool playerHasPerk = Player.HasPerkType(PerkDataEquip.EquipPerkType.RoundhouseKick);
        // True only when the perk changed. Example: no perk last frame, perk now, so the weapon is
        // re-equipped and the kick clip override is applied.
        if ((hasRoundhouseKick && !playerHasPerk) || (!hasRoundhouseKick && playerHasPerk))
        {
            RefreshActiveWeapon();
        }
        hasRoundhouseKick = playerHasPerk;
    }

    private void LateUpdate()
    {
        // Steps rigAnimator by hand with this frame's delta, after the Update phase has run.
        rigAnimator.Update(Time.deltaTime);
    }

    
    public static void SetActiveWeapon(WeaponContainer weaponContainer)
    {
        if (Instance)
        {
            Instance.DoSetActiveWeapon(weaponContainer);
        }
    }

    private void DoSetActiveWeapon(WeaponContainer weaponContainer)
    {
        // Clears the scratch list, sizes it to the source's override count, copies the source's
        // overrides into it, applies them to the shared controller, then assigns that controller
        // and raises the event.
        void OverrideIKAnimator(AnimatorOverrideController originalOverrideData)
        {
            overrideClipPairs.Clear();
            overrideClipPairs.Capacity = originalOverrideData.overridesCount;
            originalOverrideData.GetOverrides(overrideClipPairs);
            
            ikAnimatorOverride.ApplyOverrides(overrideClipPairs);
            
            // Applied after the weapon's overrides, so the kick clip replaces any IK_Kick clip the
            // weapon supplies.
            if (Player.HasPerkType(PerkDataEquip.EquipPerkType.RoundhouseKick))
            {
                ikAnimatorOverride["IK_Kick"] = roundhouseKickAnimation;
            }
            
            ikAnimator.runtimeAnimatorController = ikAnimatorOverride;
            AnimatorOverrideEvent.Invoke(ikAnimatorOverride);
        }
        
        // The left target is reattached before the reset, so its restored local pose is relative
        // to ikRoot rather than the right-hand target.
        ReattachLeftHandToRoot();
        ResetIKTargets();
        
        // Stored even when null, so RefreshActiveWeapon can re-apply the unarmed setup.
        currentWeaponContainer = weaponContainer;
        
        if (weaponContainer == null)
        {
            ReattachLeftHandToRoot();
            rigAnimator.Play("Unarmed Idle");
            OverrideIKAnimator(unarmedAnimatorOverride);
            return;
        }
        
        var weapon = weaponContainer.WeaponPickUp;
        
        var weaponTransform = weapon.transform;
        // The pickup is moved under equipmentRoot at its local origin.
        weaponTransform.SetParent(equipmentRoot);
        weaponTransform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
        
        var rightHandWeapon = weapon.WeaponContentMainHand.WeaponTransform;
        
        rightHandWeapon.SetParent(rightHandSocket);
        // The transform comes from the pickup's main-hand content; the container's main-hand
        // content is then handed that transform.
        weaponContainer.MainHandContent.ApplyHandReferenceValues(rightHandWeapon);
        
        // A present off-hand transform gets its own socket and the left target stays under ikRoot.
        // Otherwise the left target is parented under the right-hand target, so the left hand
        // follows the right.
        if (weaponContainer.OffHandContent.WeaponTransform)
        {
            var leftHandWeapon = weapon.WeaponContentOffHand.WeaponTransform;
            
            leftHandWeapon.SetParent(leftHandSocket);
            weaponContainer.OffHandContent.ApplyHandReferenceValues(leftHandWeapon);
            ReattachLeftHandToRoot();
        }
        else
        {
            leftHandAnimTarget.SetParent(rightHandAnimTarget);
        }

        rigAnimator.Play("Weapon Idle");
        OverrideIKAnimator(weapon.AnimatorOverrideController);
    }

    public static void RefreshActiveWeapon()
    {
        if (Instance)
        {
            // Re-runs the full equip with the stored container, including the unarmed path when it
            // is null.
            SetActiveWeapon(Instance.currentWeaponContainer);
        }
    }
    
    public static void ReattachLeftHandToRoot()
    {
        if (Instance)
        {
            Instance.DoReattachLeftHandToRoot();
        }
    }

    private void DoReattachLeftHandToRoot()
    {
        // SetParent keeps the world pose, so the local pose changes until ResetIKTargets restores
        // it.
        leftHandAnimTarget.SetParent(ikRoot);
        leftHandAnimTarget.SetSiblingIndex(leftHandSiblingIndex);
    }


    public static void SetMoving(bool isMoving)
    {
        if (Instance)
        {
            Instance.ikAnimator.SetBool(MovingHash, isMoving);
        }
    }
    
    public static void PlayIKAnimation(string animationName)
    {
        if (Instance)
        {
            // Plays on layer 0 from normalized time 0, restarting the state even if it is already
            // playing.
            Instance.ikAnimator.Play(animationName, 0, 0);
        }
    }
    
    public static void PlayRigAnimation(string animationName)
    {
        if (Instance)
        {
            Instance.rigAnimator.Play(animationName, 0, 0);
        }
    }


    public static void ShowHandSockets(bool show)
    {
        if (Instance)
        {
            Instance.DoShowHandSockets(show);
        }
    }
    
    private void DoShowHandSockets(bool show)
    {
        // Counts as shown if either socket is active in the hierarchy, so parent activation
        // affects the result.
        bool wasShown = leftHandSocket.gameObject.activeInHierarchy || rightHandSocket.gameObject.activeInHierarchy;
        
        leftHandSocket.gameObject.SetActive(show);
        rightHandSocket.gameObject.SetActive(show);
        
        // Refreshes only on a hidden-to-shown change; hiding, or showing sockets that are already
        // shown, does nothing more.
        if (show && !wasShown)
        {
            // Just in case the object isn't visible all the time, we need to reset the attached weapons
            RefreshActiveWeapon();
        }
    }

    public static void ResetIKTargets()
    {
        if (Instance)
        {
            Instance.DoResetIKTargets();
        }
    }
    
    private void DoResetIKTargets()
    {
        foreach (var transform in ikTransformData)
        {
            transform.ResetTransform();
        }
    }


    /// <summary>
    /// Holds a transform's local position and rotation from construction; ResetTransform writes
    /// them back, relative to whatever parent the transform has then.
    /// </summary>
    private class IKTransformData
    {
        private Transform myTransform;
        private Vector3 initialLocalPosition;
        private Quaternion initialLocalRotation;
        
        public IKTransformData(Transform transform)
        {
            initialLocalPosition = transform.localPosition;
            initialLocalRotation = transform.localRotation;

            myTransform = transform;
        }

        public void ResetTransform()
        {
            myTransform.localPosition = initialLocalPosition;
            myTransform.localRotation = initialLocalRotation;
        }
    }
    
    /// <summary>
    /// Filled once in ProcessAwake and never shrunk.
    /// </summary>
    private List<IKTransformData> ikTransformData = new List<IKTransformData>();
    
    /// <summary>
    /// Scratch list reused by each equip so overrides can be copied without a new list.
    /// </summary>
    private List<KeyValuePair<AnimationClip, AnimationClip>> overrideClipPairs = new List<KeyValuePair<AnimationClip, AnimationClip>>();
}
