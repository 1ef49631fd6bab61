/*
 * Parents its effect under the player's persistent spell parent at EffectOffset and keeps it
 * hidden until triggered; it is hidden again when the triggered phase ends or is cancelled early.
 */
using UnityEngine;

namespace SpecialAbilities
{
    public class TimeStop : SpecialAbility
    {
        public GameObject ActiveParticleEffect;
        public Vector3 EffectOffset;
   
        private void Awake()
        {

            ActiveParticleEffect.transform.SetParent(PlayerLogic.Player.PersistentSpellParent);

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
