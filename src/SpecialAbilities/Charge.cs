/*
 * Plays a sound on trigger and, while this ability is active, turns the next attack action into
 * Dash(2) plus MakeInvincible(2) before ending the ability.
 */
using PlayerActionLogic;
using PlayerLogic;
using UnityEngine;

namespace SpecialAbilities
{
    public class Charge : SpecialAbility
    {
        public AudioSource AudioSource;

        private void Awake()
        {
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
            // dash on attack, then cancel
            if (!this.IsActive<Charge>() || !(action is PlayerActionAttack))
                return;
            
            // Reached only while Charge is active and the action is an attack; any other action,
            // or an attack during another ability, leaves things untouched.
            PlayerMovementController.Dash(2f);
            Player.MakeInvincible(2f);
            Player.SpecialAbility.Deactivate(true);
        }
    }
}
