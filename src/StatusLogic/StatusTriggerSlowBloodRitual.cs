/*
 * A slow sphere that also snares enemies. Living enemies that enter get a snare particle effect
 * that follows them each frame, and Explode damages every snared enemy and consumes weapon
 * durability once per enemy hit. Enemies that leave or die have their effect stopped at once, but
 * their entry is removed only in the next Update. Refresh stops every snare effect and forgets all
 * enemies; it also runs as the cleanup hook.
 */
using System.Collections.Generic;
using EnemyLogic;
using HitDetection;
using PlayerLogic;
using UnityEngine;

namespace StatusLogic
{
    public class StatusTriggerSlowBloodRitual : StatusTriggerSlow
    {
        public EffectsPlayer BloodSnareEffectsPlayer;

        /// <summary>
        /// Per-enemy data: the particle system playing on that enemy.
        /// </summary>
        private class SnareData
        {
            public ParticleSystem SnareEffect;
        }
            
        private Dictionary<EnemyHitReceiver, SnareData> enemySnareData = new Dictionary<EnemyHitReceiver, SnareData>();
        /// <summary>
        /// Enemies queued for removal from enemySnareData; removal waits for Update so
        /// QueueClearEnemies never changes the dictionary itself while something may be enumerating
        /// it.
        /// </summary>
        private List<EnemyHitReceiver> enemiesToClear = new List<EnemyHitReceiver>();
        
        private bool initialized;

        private DurabilityStats projectileWeaponDurabilityStats;
        
        protected override void Awake()
        {
            base.Awake();

            Player.DoAfterAwake(() =>
            {
                // Once the player has run Awake, the sphere ignores the player's collider.
                Physics.IgnoreCollision(TriggerCollider, Player.PlayerCollider);
            });
        }

        protected override void DoOnCleanUp()
        {
            Refresh();
        }

        protected override void Update()
        {
            base.Update();

            // Applies removals queued by exits in base.Update, by death events, or since the last
            // frame.
            foreach (EnemyHitReceiver enemyHitReceiver in enemiesToClear)
                enemySnareData.Remove(enemyHitReceiver);
            
            enemiesToClear.Clear();

            // Snare effects are only moved after Initialize has run.
            if (!initialized)
            {
                return;
            }

            foreach (KeyValuePair<EnemyHitReceiver, SnareData> data in enemySnareData)
            {
                if (!data.Key)
                {
                    return;
                }

                if (data.Value.SnareEffect)
                {
                    // parent doesn't follow enemy position so we move it
                    data.Value.SnareEffect.transform.position = data.Key.transform.position;
                }
            }
        }

        // call this every time at spell activation
        public void Initialize(DurabilityStats durabilityStats, float range)
        {
            projectileWeaponDurabilityStats = durabilityStats;
            
            // Stats are refreshed on every call, but the radius is set only on the first; the
            // trigger collider must be a SphereCollider or the cast throws.
            if (initialized)
            {
                return;
            }
            
            ((SphereCollider)TriggerCollider).radius = range;

            initialized = true;
        }

        public void Refresh()
        {
            foreach (KeyValuePair<EnemyHitReceiver, SnareData> data in enemySnareData)
                BloodSnareEffectsPlayer.StopEffect(data.Value.SnareEffect);
            
            // Pending removals are dropped too, since their entries are already gone.
            enemiesToClear.Clear();
            enemySnareData.Clear();
        }

        public void Explode(HitData hitData)
        {
            // Destroyed enemies are skipped and not counted. Example: three snared enemies with
            // one already destroyed take two hits and consume durability twice.
            int enemiesHit = 0;

            foreach (KeyValuePair<EnemyHitReceiver, SnareData> data in enemySnareData)
            {
                if (!data.Key)
                    continue;
                
                data.Key.DamageAllBodyParts(hitData);
                EffectsReferences.BloodExplosionEffectsPlayer.PlayEffect(data.Key.transform.position, data.Key.transform);
                enemiesHit++;
            }
            
            // limit durability loss to one per enemy per explosion
            for (int i = 0; i < enemiesHit; i++)
                ProjectileBase.ConsumeDurability(projectileWeaponDurabilityStats);
        }

        protected override void DoOnTriggerEnter(Collider other)
        {
            EnemyHitReceiver enemyHitReceiver = other.GetComponentInParent<EnemyHitReceiver>();

            // Dead enemies and enemies already snared are ignored, so each enemy gets at most one
            // effect and one DeathEvent subscription.
            if (enemyHitReceiver == null || enemyHitReceiver.IsDead || enemySnareData.ContainsKey(enemyHitReceiver))
                return;

            ParticleSystem snareEffect = BloodSnareEffectsPlayer.PlayEffect(enemyHitReceiver.transform.position);

            enemySnareData.TryAdd(enemyHitReceiver, new SnareData {SnareEffect = snareEffect});
            enemyHitReceiver.DeathEvent += QueueClearEnemies; // also avoids invisible effect from ghost bodies
        }
        
        protected override void DoOnTriggerExit(Collider other)
        {
            EnemyHitReceiver enemyHitReceiver = other.GetComponentInParent<EnemyHitReceiver>();

            if (enemyHitReceiver == null || !enemySnareData.ContainsKey(enemyHitReceiver))
                return;

            QueueClearEnemies(enemyHitReceiver);
        }

        private void QueueClearEnemies(EnemyHitReceiver enemyHitReceiver)
        {
            // just in case, even though this should be impossible  
            if (!enemySnareData.ContainsKey(enemyHitReceiver))
                return;
            
            // The effect stops immediately and the handler is unsubscribed, so a later death does
            // not queue the enemy again.
            BloodSnareEffectsPlayer.StopEffect(enemySnareData[enemyHitReceiver].SnareEffect);
            enemiesToClear.Add(enemyHitReceiver);
            enemyHitReceiver.DeathEvent -= QueueClearEnemies;
        }
    }
}
