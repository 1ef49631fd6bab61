/*
 * Shows a particle effect for as long as the ability runs: Awake moves it under the player's
 * persistent spell parent at EffectOffset and hides it, OnTrigger shows it and OnCooldown hides it
 * again.
 */
using PlayerLogic;
using UnityEngine;

namespace SpecialAbilities
{
    public class Doom : SpecialAbility
    {
        public GameObject ActiveParticleEffect;
        public Vector3 EffectOffset;

        private void Awake()
        {
            ActiveParticleEffect.transform.SetParent(Player.PersistentSpellParent);
            ActiveParticleEffect.transform.localPosition = EffectOffset;
            ActiveParticleEffect.transform.localScale = Vector3.one;
            ActiveParticleEffect.SetActive(false);
        }

        protected override void OnTrigger()
        {
            ActiveParticleEffect.SetActive(true);
        }

        protected override void OnCooldown(bool earlyCancel)
        {
            ActiveParticleEffect.SetActive(false);
        }
    }
}
