using EnemyLogic.Attributes;
using HitDetection;
using UnityEngine;

namespace EnemyAttributes
{
    /// <summary>
    /// Fires a projectile from the enemy's head at its target every few seconds.
    /// </summary>
    public class EnemyAttributeProjectile : EnemyAttribute
    {
        public Vector2 CooldownRange = new Vector2(3f, 6f);
        public Projectile ProjectilePrefab;

        private float lastShotTimestamp;
        private float currentCooldown;

        private void OnEnable()
        {
            // The first shot also waits a cooldown.
            lastShotTimestamp = Time.time;
            SetCooldown();
        }

        public void TryShoot(Vector3 origin, Vector3 direction, Transform target, Transform owner)
        {
            if (!ProjectilePrefab || Time.time - lastShotTimestamp < currentCooldown)
            {
                return;
            }

            SetCooldown();
            lastShotTimestamp = Time.time;

            // Aimed at the target when there is one, otherwise along the given direction.
            Vector3 shotDirection = target ? target.position - origin : direction;
            Quaternion rotation = shotDirection != Vector3.zero ? Quaternion.LookRotation(shotDirection) : Quaternion.identity;
            Projectile projectile = Instantiate(ProjectilePrefab, origin, rotation, TempObjects.ActiveParent);
            projectile.Initialize(owner, shotDirection, MathFormulas.EnemyDamageMultiplier, target, HitSource.Enemy);
        }

        private void SetCooldown()
        {
            currentCooldown = Random.Range(CooldownRange.x, CooldownRange.y);
        }
    }
}
