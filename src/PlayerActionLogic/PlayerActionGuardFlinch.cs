/*
 * Guard-flinch reaction that never triggers from input, since TriggerReady is always false. It is
 * started through PlayerActionController.TriggerAction and only plays the Guard Flinch animation.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace PlayerActionLogic
{
    public class PlayerActionGuardFlinch : PlayerActionBase
    {
        public override string[] AnimationNames => new[]
        {
            "Guard Flinch",
        };

        public PlayerActionGuardFlinch(Animator animator, InputActionReference inputActionReference) : base(animator, inputActionReference){}
        
        public override bool TriggerReady => false;

        protected override void ProcessTrigger()
        {
            Animator.Play("Guard Flinch");
        }
        
        protected override void ProcessCancel(){}
    }
}
