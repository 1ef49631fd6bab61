using System;
using UnityEngine;

namespace EnemyLogic
{
    public class EnemyFootsteps : MonoBehaviour
    {
        [SerializeField]
        private AnimationClip[] walkClips;
        [SerializeField]
        private BodyPart leftLeg;
        [SerializeField]
        private BodyPart rightLeg;
        [SerializeField]
        private SfxGroup lightSfx;
        [SerializeField]
        private SfxGroup heavySfx;

        private float playFootstepTimestamp;
        private const float FootstepCooldown = 0.1f;
        
        
        public enum FootstepType
        {
            Light,
            Heavy
        }

        public void PlayLeftFootstep(FootstepType footstepType)
        {
            PlayFootstep(footstepType, leftLeg);
        }

        public void PlayRightFootstep(FootstepType footstepType)
        {
            PlayFootstep(footstepType, rightLeg);
        }

        private void PlayFootstep(FootstepType footstepType, BodyPart leg)
        {
            // A severed leg plays no step, and steps closer than FootstepCooldown to the last one
            // are dropped, so two legs firing in the same frame sound once.
            if (leg && leg.IsSevered || Time.time - playFootstepTimestamp < FootstepCooldown)
            {
                return;
            }

            foreach (AnimationClip clip in walkClips)
            {
                foreach (AnimationEvent animationEvent in clip.events)
                {
                    if(!animationEvent.isFiredByAnimator) continue;

                    AnimatorClipInfo animatorClipInfo = animationEvent.animatorClipInfo;
                    // Any animator-fired event on a walk clip whose clip weight is under 0.5
                    // cancels the whole step, so a walk blended out by another animation stays
                    // silent.
                    if (animatorClipInfo.weight < 0.5f)
                    {
                        return;
                    }
                }
                
            }
            
            SfxGroup sfxGroup = footstepType switch
            {
                FootstepType.Light => lightSfx,
                FootstepType.Heavy => heavySfx,
                _ => throw new ArgumentOutOfRangeException(nameof(footstepType), footstepType, null)
            };
            sfxGroup.Play(transform.position);
            
            // Stamped only after a sound plays, so a skipped step never starts the cooldown.
            playFootstepTimestamp = Time.time;
        }
    }
}
