/*
 * Weapon-switch action covering four inputs in priority order: the base input or a mouse scroll
 * cycles weapons, then slot 1, slot 2 and unequip. TriggerReady caches the chosen kind.
 * ProcessTrigger adds the combo swap bonus and makes the matching PlayerWeaponController call,
 * then plays the animation and sound.
 */
using PlayerLogic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace PlayerActionLogic
{
    public class PlayerActionSwap : PlayerActionBase
    {

        private enum SwapType
        {
            None,
            Alternate,
            Slot1,
            Slot2,
            Unequip
        }
        
        public override string[] AnimationNames => new[]
        {
            "Swap",
        };
        
        private InputActionReference slot1Input;
        private InputActionReference slot2Input;
        private InputActionReference unequipInput;

        /// <summary>
        /// Keeps the kind from the last frame on which any swap input was seen, even when
        /// CanSwapWeapon refused the trigger.
        /// </summary>
        private SwapType cachedSwapType;

        public PlayerActionSwap(Animator animator, InputActionReference inputActionReference, InputActionReference equipSlot1, InputActionReference equipSlot2, InputActionReference unequip) : base(animator, inputActionReference)
        {
            slot1Input = equipSlot1;
            slot2Input = equipSlot2;
            unequipInput = unequip;
        }

        /// <summary>
        /// Never accepts cancelling from another action on its own, so it interrupts only through
        /// the hit-cancel or block-cancel flags or the controller's active-frame rule.
        /// </summary>
        public override bool AllowCancelFromAction(PlayerActionBase fromAction) => false;

        public override bool TriggerReady
        {
            get
            {
                // Scroll counts only when inputs are enabled, the game is unpaused, a mouse is
                // present and the Scroll Weapon Swap preference is unset or "true"; any nonzero
                // vertical scroll qualifies.
                bool scrollCheck = InputManager.InputsEnabled && !GameSession.GamePaused && (!PlayerPrefs.HasKey("Scroll Weapon Swap") || PlayerPrefs.GetString("Scroll Weapon Swap") == "true") && Mouse.current != null && Mathf.Abs(Mouse.current.scroll.ReadValue().y) > 0;

                SwapType sType = SwapType.None;

                if (base.TriggerReady || scrollCheck)
                {
                    sType = SwapType.Alternate;
                }
                else if (InputManager.OnButtonDown(slot1Input))
                {
                    sType = SwapType.Slot1;
                }
                else if (InputManager.OnButtonDown(slot2Input))
                {
                    sType = SwapType.Slot2;
                }
                else if (InputManager.OnButtonDown(unequipInput))
                {
                    sType = SwapType.Unequip;
                }

                if (sType != SwapType.None)
                {
                    cachedSwapType = sType;
                }

                // Unequip is allowed even when CanSwapWeapon is false; every other kind needs it.
                return sType == SwapType.Unequip || (sType != SwapType.None && PlayerWeaponController.CanSwapWeapon());
            }
        }

        protected override void ProcessTrigger()
        {
            ComboIndicator.AddSwapWeaponBonus();
            
            switch (cachedSwapType)
            {
                case SwapType.Alternate:
                    PlayerWeaponController.SwapWeapon();
                    break;
                case SwapType.Slot1:
                    // Slot inputs map to weapon indices 0 and 1.
                    PlayerWeaponController.SwapWeapon(0);
                    break;
                case SwapType.Slot2:
                    PlayerWeaponController.SwapWeapon(1);
                    break;
                case SwapType.Unequip:
                    PlayerWeaponController.UnequipWeapon();
                    break;
            }
            
            Animator.Play("Swap");
            PlayerWeaponController.PlaySwapSfx();
        }
        
        protected override void ProcessCancel(){}
    }
}
