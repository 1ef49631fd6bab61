/*
 * Triggering the block plays the ready-shield sound, stamps the start time and sets the animator's
 * Blocking bool; cancelling clears it. After the input is released, Blocking stays set until the
 * block has been held over 0.5 s, so even a tap blocks for about half a second. Update clears it
 * only while a block animation is playing. Parry and Block animations are started from outside
 * through the public Play methods, and Active also counts a set Blocking bool.
 */
using PlayerLogic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace PlayerActionLogic
{
    public class PlayerActionBlock : PlayerActionBase
    {
        public override string[] AnimationNames { get; } = { "Ready Block", "Block", "Parry" };
        
        public PlayerActionBlock(Animator animator, InputActionReference inputActionReference) 
            : base(animator, inputActionReference)
        { }

        public override bool AllowCancelFromAction(PlayerActionBase action) 
            => base.AllowCancelFromAction(action) || action is PlayerActionGuardFlinch;

        public override bool Active => base.Active || Animator.GetBool(BlockingHash);

        public override bool AllowHoldBuffer => true;

        public override bool IgnoreWeaponSpeed => true;

        public bool LongHold => TimeHoldingBlock > LongBlockTime;

        public float TimeHoldingBlock => Time.time - blockStartTimestamp;

        public override void Update()
        {
            if (!base.Active)
            {
                return;
            }

            if (!InputHeld && LongHold)
            {
                UpdateBlocking(false);
            }
        }

        protected override void ProcessTrigger()
        {
            SoundBridge.Hooks.ReadyShieldSfx.Play(Player.Transform.position);
            blockStartTimestamp = Time.time;
            UpdateBlocking(true);
        }

        protected override void ProcessCancel()
        {
            UpdateBlocking(false);
        }

        public void PlayParryAnimation()
        {
            Animator.Play("Parry");
        }

        public void PlayBlockAnimation()
        {
            Animator.Play("Block");
        }

        private void UpdateBlocking(bool blocking)
        {
            Animator.SetBool(BlockingHash, blocking);
        }
        
        
        
        private const float LongBlockTime = 0.5f;

        private float blockStartTimestamp;
        
        private static readonly int BlockingHash = Animator.StringToHash("Blocking");
    }
}
