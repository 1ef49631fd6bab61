/*
 * Plays a sound on trigger, and ends the player's current special ability whenever an attack
 * action fires while this component exists.
 */
using PlayerActionLogic;
using PlayerLogic;
using UnityEngine;

namespace SpecialAbilities
{
    public class BladeDance : SpecialAbility
    {
        public AudioSource AudioSource;

        private void Awake()
        {
            // TriggerEvent is static, so this subscription is paired with the removal in
            // OnDestroy; otherwise the event would keep calling a destroyed component.
            PlayerActionBase.TriggerEvent += OnTriggerAction;
        }

        private void OnDestroy()
        {
            PlayerActionBase.TriggerEvent -= OnTriggerAction;
        }

        protected override void OnTrigger()
        {
            AudioSource.Play();
        }

        private void OnTriggerAction(PlayerActionBase action)
        {
            // cancel on attack
            if (action is PlayerActionAttack)
                Player.SpecialAbility.Deactivate(true);
        }
    }
}
