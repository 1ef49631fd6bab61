/*
 * Gives an enemy an aura that spawns a lingering area-of-effect prefab under a given transform, at
 * most one at a time, with a random cooldown between spawns. OnEnable rolls the first cooldown.
 * ActivateAura spawns when both gates allow it. CleanUp stops any live instance when the owner
 * dies.
 */
using EnemyLogic.Attributes;
using UnityEngine;

namespace EnemyAttributes
{
    public class EnemyAttributeAura : EnemyAttribute
    {
        public Vector2     CooldownRange;
        public GameObject  LingeringAreaOfEffect;

        private LingeringAreaOfEffect aoeInstance;
        private float lastSpawnTimestamp;
        private float currentCooldown;
        
        private void OnEnable()
        {
            SetCooldown();
        }

        public void ActivateAura(Transform parent)
        {
            // Unity's overloaded null check treats a destroyed instance as null, so a new aura can
            // spawn once the old one is gone. Because lastSpawnTimestamp starts at 0, the first
            // spawn also waits until Time.time reaches the first rolled cooldown.
            if (aoeInstance != null || Time.time - lastSpawnTimestamp < currentCooldown)
            {
                return;
            }
            
            // The cooldown is re-rolled on every spawn; with CooldownRange (3, 5) each wait falls
            // anywhere from 3 to 5 seconds.
            SetCooldown();
            lastSpawnTimestamp = Time.time;
            aoeInstance = Instantiate(LingeringAreaOfEffect, parent, true).GetComponentInChildren<LingeringAreaOfEffect>();
            // Zeroes the local position of the object above the found component, which ignores the
            // world position kept by Instantiate.
            aoeInstance.transform.parent.localPosition = Vector3.zero;
        }

        private void SetCooldown()
        {
            currentCooldown = Random.Range(CooldownRange.x, CooldownRange.y);
        }

        public override void CleanUp()
        {
            if (aoeInstance)
            {
                aoeInstance.Stop();
            }
        }
    }
}
