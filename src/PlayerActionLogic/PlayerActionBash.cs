/*
 * On trigger, the bash action dashes the player with the main-hand weapon's hit force (1 when
 * unarmed), plays Bash and records a Bash combo action. Its active-frame events turn the bash
 * hitbox on and off, using the right side only for an event named RightBash and the left side for
 * any other name. Besides a swap, a kick can cancel it, but only while SecretRoom.Instance is set.
 */
using PlayerLogic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace PlayerActionLogic
{
    public class PlayerActionBash : PlayerActionBase
    {
        public override string[] AnimationNames { get; } = { "Bash" };

        public PlayerActionBash(Animator animator, InputActionReference inputActionReference, PlayerBashController playerBashController) 
            : base(animator, inputActionReference)
        {
            this.playerBashController = playerBashController;
        }

        protected override void ProcessTrigger()
        {
            WeaponContainer weaponContainer = PlayerWeaponController.EquippedWeaponContainer;
            PlayerMovementController.Dash(!weaponContainer.Equipped ? 1f : weaponContainer.MainHandContent.HitData.Force);
            Animator.Play("Bash");
            PlayerCombos.AddComboAction(new ComboAction { BaseAction = ComboAction.BaseActionType.Bash });
        }

        protected override void ProcessCancel(){}

        protected override void ProcessBeginActiveFrames(string eventName)
        {
            bool right = eventName == "RightBash";
            playerBashController.ActivateBash(true, right);
        }

        protected override void ProcessEndActiveFrames(string eventName)
        {
            bool right = eventName == "RightBash";
            playerBashController.ActivateBash(false, right);
        }

        public override bool AllowCancelFromAction(PlayerActionBase action)
        {
            bool hasKickCancel = SecretRoom.Instance && action is PlayerActionKick;
            return base.AllowCancelFromAction(action) || hasKickCancel;
        }

        private PlayerBashController playerBashController;
    }
}
