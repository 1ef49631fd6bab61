/*
 * Moves its effect under the player's persistent spell parent at EffectOffset and hides it; the
 * effect is shown on trigger and hidden once the triggered phase ends, by timeout or early cancel.
 */
using PlayerLogic;
using UnityEngine;

namespace SpecialAbilities
{
    public class Hoard : SpecialAbility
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
