/*
 * Player action that fires the equipped special ability. The constructor subscribes to
 * PlayerIKController.AnimatorOverrideEvent. Each override puts the ability's clip into the
 * "IK_Ability" slot and records whether a clip exists, and ProcessCleanUp removes the
 * subscription. With a clip, ProcessTrigger only plays "Ability", and the ability fires when the
 * active frames begin. Without a clip it fires at once on trigger. Dragon Punch also opens a bash
 * at the start of the active frames and closes it at their end.
 */
using PlayerLogic;
using SpecialAbilities;
using UnityEngine;
using UnityEngine.InputSystem;

namespace PlayerActionLogic
{
    public class PlayerActionAbility : PlayerActionBase
    {
        private bool hasAnimation;
        PlayerBashController playerBashController;
        public override string[] AnimationNames { get; } =
        {
            "Ability"
        };

        public PlayerActionAbility(Animator animator, InputActionReference inputActionReference, PlayerBashController playerBashController) : base(animator, inputActionReference)
        {
            this.playerBashController = playerBashController;
            PlayerIKController.AnimatorOverrideEvent += OnAnimatorOverride;
        }

        protected override void ProcessCleanUp()
        {
            PlayerIKController.AnimatorOverrideEvent -= OnAnimatorOverride;
        }

        /// <summary>
        /// Instant triggering is allowed only when the ability has no clip, and the weapon is
        /// hidden only when it has one.
        /// </summary>
        public override bool AllowInstantTrigger => !hasAnimation;
        public override bool HideWeapon => hasAnimation;
        public override bool IgnoreWeaponSpeed => true;
        /// <summary>
        /// Not ready while this action is still active, so the ability cannot be triggered again in
        /// the middle of its animation.
        /// </summary>
        public override bool TriggerReady => base.TriggerReady && Player.SpecialAbility.CanTriggerAbility && !Active;

        protected override void ProcessTrigger() 
        {
	        if (Player.SpecialAbility is BattleCry) PlayerIKController.PlayRigAnimation("Battle Cry Idle");

            if (PlayerCombos.ComboReady(PlayerCombos.Tempest, ComboAction.BaseActionType.Ability))
                PlayerCombos.AddComboAction(new ComboAction { BaseAction = ComboAction.BaseActionType.Ability });
        	  
	        if (hasAnimation)
                Animator.Play("Ability");
            else
            {
                Player.SpecialAbility.TriggerAbility();
                ProcAbilityCombo();
            }
        }

        protected override void ProcessCancel() { }

        protected override void ProcessBeginActiveFrames(string eventName)
        {	        
            if(hasAnimation)
            {
                Player.SpecialAbility.TriggerAbility();
                ProcAbilityCombo();
            }
            
            if (Player.SpecialAbility is DragonPunch)
                playerBashController.ActivateBash(true, true, true, false, false, true);
        }

        protected override void ProcessEndActiveFrames(string eventName) 
		{
			if (Player.SpecialAbility is DragonPunch)
				playerBashController.ActivateBash(false, true, false, false, false, false);
		}


		private void OnAnimatorOverride(AnimatorOverrideController animatorOverride)
        {
            var clip = Player.SpecialAbility.Data.AnimationClip;
            animatorOverride["IK_Ability"] = clip;
            // Uses UnityEngine.Object's bool conversion, so this is false when the ability data
            // has no clip.
            hasAnimation = clip;
        }

        private void ProcAbilityCombo()
        {
            // Called after each ability firing, both instant and animated, so the Tempest payoff
            // fires on either path.
            if (PlayerCombos.PriorityComboPerformed(PlayerCombos.Tempest))
                ProcController.PerfectParryExplosion(25);
        }
    }
}
