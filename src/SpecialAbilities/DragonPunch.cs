/*
 * Shows a particle effect on the player's right hand while an ability action is running, and plays
 * a sound when triggered.
 */
using UnityEngine;

namespace SpecialAbilities
{
    public class DragonPunch : SpecialAbility
    {
        public AudioSource EffectAudio;
        public Vector3 HandParticleOffset;
        public GameObject ActiveParticleEffect;

        private void Start()
        {
            ActiveParticleEffect.SetActive(false);
            // Reparented to the hand rig once at Start, then placed at HandParticleOffset with no
            // rotation and scaled to 0.35.
            ActiveParticleEffect.transform.SetParent(PlayerLogic.Player.RightHandRigTransform);

            ActiveParticleEffect.transform.localPosition = HandParticleOffset;
            ActiveParticleEffect.transform.localRotation = Quaternion.identity;
            ActiveParticleEffect.transform.localScale = Vector3.one * 0.35f;
        }

        protected override void OnUpdate()
        {
            ActiveParticleEffect.SetActive(PlayerActionLogic.PlayerActionController.InAction<PlayerActionLogic.PlayerActionAbility>());
        }

        protected override void OnTrigger()
        {
            EffectAudio.Play();
        }
    }
}
