/*
 * Guard-break reaction: TriggerReady is always false and Update does nothing, so only
 * PlayerActionController.TriggerAction starts it. It plays the Guard Break animation and its sound
 * at the camera.
 */
using PlayerLogic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace PlayerActionLogic
{
    public class PlayerActionGuardBreak : PlayerActionBase
    {
        public override bool TriggerReady => false;
        
        public override string[] AnimationNames { get; } = {"Guard Break"};

        public PlayerActionGuardBreak(Animator animator, InputActionReference inputActionReference) : base(animator, inputActionReference){}
        
        public override void Update(){}

        protected override void ProcessTrigger()
        {
            Animator.Play("Guard Break");
            SoundBridge.Hooks.GuardBreakSfx.Play(Player.PlayerCam.transform.position);
        }
        
        protected override void ProcessCancel(){}
    }
}
