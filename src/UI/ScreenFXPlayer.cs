/*
 * Plays screen-space particle effects for pickups, stat upgrades and portals through static
 * methods that can be called from anywhere. Each call does nothing when no instance exists;
 * otherwise it plays a particle effect assigned in the inspector. The three portal methods differ
 * only in which particle they play, and all of them add the same portal sound at the player's
 * position.
 */
using Coffee.UIExtensions;
using PlayerLogic;
using UnityEngine;

namespace UI
{
    public class ScreenFXPlayer : ProtectedSingletonBehavior<ScreenFXPlayer>
    {
        /// <summary>
        /// PlayEssenceFX picks among these by resource type: red for Health, blue for Mana and
        /// yellow for Essence.
        /// </summary>
        [SerializeField] UIParticle yellowEssenceEffect;
        [SerializeField] UIParticle redEssenceEffect;
        [SerializeField] UIParticle blueEssenceEffect;
        [SerializeField] UIParticle statUpgradeEffect;
        [SerializeField] UIParticle perkOrbNormalEffect;
        [SerializeField] UIParticle perkOrbSpecialEffect;
        [SerializeField] UIParticle bluePortalEffect;
        [SerializeField] UIParticle redPortalEffect;
        [SerializeField] UIParticle secretPortalEffect;

        /// <summary>
        /// Each wrapper checks Instance first, so calls made before the singleton exists, or after
        /// it is destroyed, are ignored.
        /// </summary>
        public static void PlayStatUpgradeEffect()
        {
            if (Instance)
            {
                Instance.statUpgradeEffect.Play();
            }
        }
        public static void PlayOrbPickupEffect()
        {
            if (Instance)
            {
                Instance.perkOrbNormalEffect.Play();
            }
        }
        public static void PlayOrbSpecialPickupEffect()
        {
            if (Instance)
            {
                Instance.perkOrbSpecialEffect.Play();
            }
        }
        public static void PlayBluePortalFX()
        {
            if (Instance)
            {
                Instance.DoPlayBluePortalFX();
            }
        }
        private void DoPlayBluePortalFX()
        {
            bluePortalEffect.Play();
            // The sound is played at Player.Transform, not at a position tied to the screen
            // effect.
            SoundBridge.Hooks.PortalSfx.Play(Player.Transform);
        }
        public static void PlayRedPortalFX()
        {
            if (Instance)
            {
                Instance.DoPlayRedPortalFX();
            }
        }
        private void DoPlayRedPortalFX()
        {
            redPortalEffect.Play();
            SoundBridge.Hooks.PortalSfx.Play(Player.Transform);
        }
        public static void PlaySecretPortalFX()
        {
            if (Instance)
            {
                Instance.DoPlaySecretPortalFX();
            }
        }
        private void DoPlaySecretPortalFX()
        {
            secretPortalEffect.Play();
            SoundBridge.Hooks.PortalSfx.Play(Player.Transform);
        }
        public static void PlayEssenceFX(ResourceType resourceType)
        {
            if (Instance)
            {
                Instance.DoPlayEssenceFX(resourceType);
            }
        }
        private void DoPlayEssenceFX(ResourceType resourceType)
        {
            // Stays null for any resource type without a mapped effect, and the check below then
            // skips playback instead of failing.
            UIParticle effect = null;

            switch (resourceType)
            {
                case ResourceType.Health:
                    effect = redEssenceEffect;
                    break;
                case ResourceType.Mana:
                    effect = blueEssenceEffect;
                    break;
                case ResourceType.Essence:
                    effect = yellowEssenceEffect;
                    break;
                default:
                    break;
            }

            if (effect)
            {
                effect.Play();
            }
        }
    }
}
