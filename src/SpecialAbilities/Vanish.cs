/*
 * Hides the player while triggered: it cancels the current action, hides the player's visible
 * objects and shows fog, and restores both when the ability goes to cooldown. An early end sets
 * JustAttackedFromVanish, which any player action cancel event clears.
 */
using PlayerActionLogic;
using PlayerLogic;
using UnityEngine;

namespace SpecialAbilities
{
    public class Vanish : SpecialAbility
    {
        public GameObject FogEffect;
        public Vector3 FogPosition;
        public bool JustAttackedFromVanish { get; set; }

        private void Awake()
        {
            FogEffect.transform.SetParent(Player.PersistentSpellParent);

            FogEffect.transform.localPosition = FogPosition;
            FogEffect.transform.localScale = Vector3.one;
            FogEffect.SetActive(false);

            // The event is static, so OnDestroy must unsubscribe to keep a destroyed instance from
            // being called.
            PlayerActionBase.CancelEvent += OnActionCancelled;
        }

        private void OnDestroy()
        {
            PlayerActionBase.CancelEvent -= OnActionCancelled;
        }

        protected override void OnTrigger()
        {
            PlayerActionController.CancelAction();
            Player.ActivatePlayerVisibleObjects(false);
            FogEffect.SetActive(true);
        }

        protected override void OnCooldown(bool earlyCancel)
        {
            Player.ActivatePlayerVisibleObjects(true);
            FogEffect.SetActive(false);

            // Endings by timeout leave the flag as it is.
            if (earlyCancel)
            {
                JustAttackedFromVanish = true;
            }
        }

        private void OnActionCancelled(PlayerActionBase action)
        {
            JustAttackedFromVanish = false;
        }
    }
}
