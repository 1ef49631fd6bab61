/*
 * Turns the player into a short blood form. On trigger it cancels the current action, hides the
 * player's visible objects, shows the blood effect and enables a damage hitbox; OnUpdate switches
 * only the hitbox off after 0.1 s. On cooldown it restores the player's visuals, hides the effect
 * and records whether the ability was cancelled early.
 */
using HitDetection;
using PlayerActionLogic;
using PlayerLogic;
using UnityEngine;

namespace SpecialAbilities
{
    public class BloodBoil : SpecialAbility
    {
        public GameObject BloodEffect;
        public GameObject BloodExplosionEffect;
        public Vector3 BloodPosition;

        public Hitbox BloodDamageSource;

        /// <summary>
        /// Set to true only when the ability ends through an early cancel; nothing in this class
        /// resets it.
        /// </summary>
        public bool JustAttackedFromBloodBoil { get; set; }

        /// <summary>
        /// Seconds since the last trigger, counted up in OnUpdate and reset in OnTrigger.
        /// </summary>
        private float deactivationTimer;

        private void Awake()
        {
            // Moved once under the player's persistent spell parent so the effect follows the
            // player; it stays hidden until OnTrigger.
            BloodEffect.transform.SetParent(Player.PersistentSpellParent);
            BloodEffect.transform.localPosition = BloodPosition;
            BloodEffect.transform.localScale = Vector3.one;
            BloodEffect.SetActive(false);
        }

        protected override void OnTrigger()
        {
            PlayerActionController.CancelAction();
            Player.ActivatePlayerVisibleObjects(false);
            HitData hitData = ProcController.GetProcHitData(50, GameSession.CurrentOverallLevel, 0.25f);
            BloodDamageSource.Activate(hitData);
            BloodDamageSource.gameObject.SetActive(true);
            BloodEffect.SetActive(true);

            // Restarts the 0.1 s hitbox window; without this a second trigger would switch the
            // hitbox off on its first update.
            deactivationTimer = 0;
        }

        protected override void OnCooldown(bool earlyCancel)
        {
            Player.ActivatePlayerVisibleObjects(true);
            BloodEffect.SetActive(false);

            if (earlyCancel)
            {
                JustAttackedFromBloodBoil = true;
            }
        }

        protected override void OnUpdate()
        {
            deactivationTimer += Time.deltaTime;

            if (deactivationTimer > 0.1f)
            {
                BloodDamageSource.gameObject.SetActive(false);
            }
        }
    }
}
