/*
 * Places its fog effect under the player's persistent spell parent at FogPosition and hides it,
 * then shows the fog on trigger and hides it again when the ability goes to cooldown.
 */
using UnityEngine;

namespace SpecialAbilities
{
    public class SmokeBomb : SpecialAbility
    {
        public GameObject FogEffect;
        public Vector3 FogPosition;

        private void Awake()
        {
            FogEffect.transform.SetParent(PlayerLogic.Player.PersistentSpellParent);

            FogEffect.transform.localPosition = FogPosition;
            FogEffect.transform.localScale = Vector3.one;
            FogEffect.SetActive(false);
        }

        protected override void OnTrigger()
        {

            FogEffect.SetActive(true);
        }

        protected override void OnCooldown(bool earlyCancel)
        {
            FogEffect.SetActive(false);
        }
    }
}
