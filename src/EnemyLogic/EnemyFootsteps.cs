/*
 * Plays light or heavy footstep sounds for the left or right leg. A step is dropped when that leg
 * is severed, when it comes within 0.1 s of the last step on either leg, or when a listed walk
 * clip is playing at under half weight on any animator layer.
 */
using System;
using UnityEngine;

namespace EnemyLogic
{
    public class EnemyFootsteps : MonoBehaviour
    {
        /// <summary>
        /// Only these clips are checked for blend weight. Steps fired from other animations always
        /// play.
        /// </summary>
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
            // An unassigned leg never blocks the step. The cooldown is shared by both legs.
            if (leg && leg.IsSevered || Time.time - playFootstepTimestamp < FootstepCooldown)
            {
                return;
            }

            // The Animator is looked up on this object at each step. When none is present, the
            // layer loop does not run and no weight check blocks the step.
            Animator animator = GetComponent<Animator>();
            foreach (AnimationClip clip in walkClips)
            {
                for (int layer = 0; animator && layer < animator.layerCount; layer++)
                {
                    foreach (AnimatorClipInfo animatorClipInfo in animator.GetCurrentAnimatorClipInfo(layer))
                    {
                        if (animatorClipInfo.clip != clip) continue;

                        // Any walk clip currently playing with a clip weight under 0.5
                        // cancels the whole step, so a walk blended out by another animation stays
                        // silent.
                        if (animatorClipInfo.weight < 0.5f)
                        {
                            return;
                        }
                    }
                }
                
            }
            
            // Any value outside the two enum members throws.
            SfxGroup sfxGroup = footstepType switch
            {
                FootstepType.Light => lightSfx,
                FootstepType.Heavy => heavySfx,
                _ => throw new ArgumentOutOfRangeException(nameof(footstepType), footstepType, null)
            };
            sfxGroup.Play(transform.position);
            
            // The timestamp is set only after a sound plays, so a skipped step does not restart
            // the cooldown.
            playFootstepTimestamp = Time.time;
        }
    }
}
