/*
 * Shows a particle effect on the player's left hand from trigger until the ability moves to
 * cooldown, and offers FireProjectile to launch spirit projectiles from the camera.
 */
using UnityEngine;
using PlayerLogic;

namespace SpecialAbilities
{
    public class HolySpirit : SpecialAbility
    {
        public Vector3 HandParticleOffset;
        public GameObject ActiveParticleEffect;
        public Projectile SpiritProjectilePrefab;

        private float lastProjectileTimestamp;

        private void Start()
        {
            ActiveParticleEffect.SetActive(false);
            ActiveParticleEffect.transform.SetParent(Player.LeftHandRigTransform);

            ActiveParticleEffect.transform.localPosition = HandParticleOffset;
            ActiveParticleEffect.transform.localRotation = Quaternion.identity;
            ActiveParticleEffect.transform.localScale = Vector3.one;
        }

        public void FireProjectile()
        {
            // Allows at most one shot per 0.1 s of scaled time: calls at 5.00 and 5.05 fire once,
            // and a call at 5.10 fires again.
            if (Time.time - lastProjectileTimestamp < 0.1f)
            {
                return;
            }

            Transform t = Player.PlayerCam.transform;
            // Spawns 0.1 units in front of the camera and passes the current overall level to the
            // projectile.
            Vector3 spawnPos = t.position + (t.forward * 0.1f);
            ProcController.FirePlayerProjectile(SpiritProjectilePrefab, spawnPos, GameSession.CurrentOverallLevel);

            lastProjectileTimestamp = Time.time;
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
