/*
 * Extends an AnimationOption with a reach, the body parts the attack uses, conditions and player
 * passthrough components. Its weight drops to zero when any condition is unmet or any listed body
 * part is severed, which rules the attack out of weighted choice.
 */
using System;
using HitDetection;
using UnityEngine;

namespace EnemyLogic.Data
{
    [Serializable]
    public class AttackOption : AnimationOption, IWeightedOption<AttackOption>
    {
        [SerializeField] private float range;
        [SerializeField] private BodyPart[] bodyParts;
        [SerializeField] private ConditionalBehaviour[] conditionals;
        [SerializeField] private PlayerPassthrough[] playerPassthroughs;

        public float Range => range;

        /// <summary>
        /// Conditions are checked first and body parts second, and the first failure returns 0. If
        /// every check passes, the base option's weight is used.
        /// </summary>
        public float Weight
        {
            get
            {
                foreach (ConditionalBehaviour conditional in conditionals)
                    if (!conditional.HasCondition())
                        return 0f;

                foreach (BodyPart bodyPart in bodyParts)
                    if (bodyPart.IsSevered)
                        return 0f;

                return base.Weight;
            }
        }

        /// <summary>
        /// The attack counts as stationary if the enemy reports any one of its body parts as a leg.
        /// An empty array gives false.
        /// </summary>
        public bool IsStationaryAttack(EnemyBehaviour enemyBehaviour)
        {
            foreach (BodyPart bodyPart in bodyParts)
            {
                if (enemyBehaviour.BodyPartIsLeg(bodyPart))
                    return true;
            }

            return false;
        }

        public void EnablePlayerPassthroughs(bool enable)
        {
            // Every listed passthrough component is switched on or off together.
            foreach (PlayerPassthrough playerPassthrough in playerPassthroughs)
                playerPassthrough.enabled = enable;
        }
    }
}
