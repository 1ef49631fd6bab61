/*
 * Builds and runs the extra behaviour of one enemy. The constructor wires the enemy's spawn
 * actions and hit events, rolls whether the enemy becomes elite, and creates attribute instances.
 * Update then drives the spawn, projectile and aura attributes based on distance to the target.
 * Hit events pass the damage ratio to every attribute and the self-shield. Death runs the split
 * attribute, cleans up all attributes, unsubscribes every handler and frees the enemy's slot in
 * the static elite set. All controllers share that set, which caps how many elites exist at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using EnemyAttributes;
using EnemyLogic.Attributes;
using EnemyLogic.Data;
using HitDetection;
using UnityEngine;

namespace EnemyLogic
{
    public class EnemyAttributeController
    {
        private EnemyBehaviour    EnemyBehaviour { get; }
        private EnemyHitReceiver  EnemyHitReceiver { get; }
        private EnemyPrefabReference EnemyPrefabReference { get; }
        
        /// <summary>
        /// Shared by every controller; its Count is the number of live elites checked against
        /// maxEliteEnemies.
        /// </summary>
        private static HashSet<EnemyBehaviour> eliteEnemies = new HashSet<EnemyBehaviour>();

        private Transform transform;
        private ISpawn[] spawnActions;
        private List<EnemyAttribute> attributeInstances = new List<EnemyAttribute>();
        private WaitForSeconds echoDelay = new WaitForSeconds(0.25f);
        
        public EnemyAttributeController(EnemyBehaviour enemyBehaviour, EnemyPrefabReference enemyPrefabReference, EnemyHitReceiver enemyHitReceiver, EnemyAttributeData enemyAttributeData, MaterialChanger[] materialChangers, ref bool eliteEnemy)
        {
            transform            = enemyBehaviour.transform;
            EnemyBehaviour      = enemyBehaviour;
            EnemyPrefabReference = enemyPrefabReference;
            EnemyHitReceiver    = enemyHitReceiver;
            spawnActions         = transform.GetComponentsInChildren<ISpawn>();

            foreach (ISpawn spawnAction in spawnActions)
            {
                if (spawnAction is SpawnProjectile projectile)
                {
                    // Enemy projectiles get the global enemy damage multiplier whether or not the
                    // enemy is elite.
                    projectile.DamageMultiplier = MathFormulas.EnemyDamageMultiplier;
                }
                spawnAction.SpawnEvent += OnSpawn;
            }
            
            EnemyHitReceiver.HitReceivedEvent += OnHitReceived;
            EnemyHitReceiver.DeathEvent += OnDeath;

            // Without attribute data the enemy still has its spawn, hit and death handlers, but no
            // attributes are ever created.
            if (enemyAttributeData == null) return;

            List<EnemyAttribute> prefabAttributes = enemyAttributeData.GetRandomEnemyAttributes();
            int round = Global.Exists ? Global.SessionProgressData.CurrentRound : 0;
            // Round 0 is used when Global is absent, which makes roundModifier -1.
            int roundModifier = round - 1;

            // Later rounds shift the roll down, raising elite odds: at round 4 roundModifier is 3,
            // so 6 is subtracted. The shift stops at 20 from round 11 on, and is 0 for round 1 or
            // below.
            int oneToHundred = (PlayerLogic.PlayerStats.OneToHundred - Mathf.Clamp(roundModifier * 2, 0, 20));

            bool SpawnTwoEliteEnemies = oneToHundred < 2;
            bool SpawnFourEliteEnemies = oneToHundred < 4;
            bool SpawnSixEliteEnemies = oneToHundred < 6;
            bool SpawnEightEliteEnemies = oneToHundred < 8;
            // Non-normal enemy types only get a chance from round 2 on.
            bool chanceToBeElite  = enemyBehaviour.EnemyType == EnemyType.Normal || round > 1;
            
            if (chanceToBeElite)
            {
                // Easy without hard mode gives no chance in round 1. Otherwise the threshold rises
                // with difficulty and hard mode, from below 2 up to below 8.
                chanceToBeElite = GameSession.Difficulty switch
                {
                    GameSession.DifficultyLevel.Easy => Global.HardMode ? SpawnFourEliteEnemies : (round > 1 && SpawnTwoEliteEnemies),
                    GameSession.DifficultyLevel.Medium => Global.HardMode ? SpawnSixEliteEnemies : SpawnFourEliteEnemies,
                    GameSession.DifficultyLevel.Hard => Global.HardMode ? SpawnEightEliteEnemies : SpawnSixEliteEnemies,
                    _ => throw new ArgumentOutOfRangeException()
                };
            }

            float maxOneTierEliteEnemies = GameSession.Difficulty switch
            {
                GameSession.DifficultyLevel.Easy => Global.HardMode ? 1 : 0,
                GameSession.DifficultyLevel.Medium => Global.HardMode ? 2 : 1,
                GameSession.DifficultyLevel.Hard => Global.HardMode ? 3 : 2,
                _ => throw new ArgumentOutOfRangeException()
            };

            float maxEliteEnemies = maxOneTierEliteEnemies;
            // Each round past the first adds one allowed elite, capped at 10. Medium without hard
            // mode at round 4 allows 1 + 3 = 4. With round 0 on Easy, the cap is -1 and no roll
            // can pass the count check.
            maxEliteEnemies += roundModifier;
            if (maxEliteEnemies > 10)
            {
                maxEliteEnemies = 10;
            }
            
            bool forceEliteEnemyForChallengeOrb =
                enemyBehaviour.EnemyType == EnemyType.Boss &&
                PlayerLogic.Player.HasChallengeOrb(ChallengeOrbs.ChallengeOrbData.ChallengeType.EliteBosses);

            // A caller passing eliteEnemy as true forces an elite. No path applies when the data
            // spawns attributes by default, or when this enemy is already in the set.
            bool createEliteEnemy = ((chanceToBeElite && eliteEnemies.Count < maxEliteEnemies)
                                     || forceEliteEnemyForChallengeOrb
                                     || eliteEnemy
                                     || (TestModeController.TestMode
                                         && TestModeController.AlwaysEliteEnemies))
                                    && !enemyAttributeData.SpawnByDefault
                                    && !eliteEnemies.Contains(enemyBehaviour);

            // Types other than Normal and Boss never become elite here. However, a caller-set
            // eliteEnemy still leads to attribute creation below.
            if (enemyBehaviour.EnemyType != EnemyType.Normal && enemyBehaviour.EnemyType != EnemyType.Boss)
            {
                createEliteEnemy = false;
            }

            if (createEliteEnemy)
            {
                if (prefabAttributes.Count > 0)
                {
                    foreach (var materialChanger in materialChangers)
                    {
                        // Only the first attribute's outline colour is used, even when several
                        // attributes were rolled.
                        materialChanger.ChangeMaterial(prefabAttributes[0].OutlineColor);
                    }
                }

                var scale = EnemyBehaviour.EnemyType == EnemyType.Boss ? 1.1f : 1.2f;
                // Halving the freeze multiplier accumulates with any value already on the
                // receiver.
                enemyHitReceiver.FreezeMultiplier *= 0.5f;
                enemyBehaviour.Scale(scale);
                eliteEnemies.Add(EnemyBehaviour);
                // Writes back through the ref so the caller learns the outcome.
                eliteEnemy = true;
            }

            if (eliteEnemy || enemyAttributeData.SpawnByDefault)
            {
                foreach (EnemyAttribute prefabAttribute in prefabAttributes)
                {
                    attributeInstances.Add(prefabAttribute.GetInstance(transform));
                }
            }
        }

        public void Update()
        {
            // Does nothing until attributes exist and a target is set.
            if (attributeInstances.Count < 1 || EnemyBehaviour.Target == null)
            {
                return;
            }

            float distanceToTarget = EnemyBehaviour.GetDistanceToTarget();
            
            EnemyAttributeSpawnObject spawnObjectAttribute = GetAttribute<EnemyAttributeSpawnObject>();
            if (spawnObjectAttribute)
            {
                spawnObjectAttribute.TrySpawn(EnemyBehaviour.Target);
            }

            //Shoot projectile
            EnemyAttributeProjectile projectileAttribute = GetAttribute<EnemyAttributeProjectile>();
            // Projectiles fire only beyond 1 unit of distance, while the aura below fires only
            // within it. At exactly 1.0 neither fires.
            if (projectileAttribute && distanceToTarget > 1.0f)
            {
                projectileAttribute.TryShoot(EnemyBehaviour.GetHeadPosition(), transform.forward, EnemyBehaviour.Target, transform);
            }

            //Lingering area of effect
            EnemyAttributeAura auraAttribute = GetAttribute<EnemyAttributeAura>();
            if (auraAttribute && distanceToTarget < 1.0f)
            {
                auraAttribute.ActivateAura(transform);
            }
        }

        private void OnHitReceived(HitData hitData)
        {
            // The cast prevents integer division: 25 damage against 200 max health gives 0.125.
            float healthRatio = (float)hitData.Damage / EnemyHitReceiver.MaxHealth;

            foreach (EnemyAttribute attributeInstance in attributeInstances)
            {
                attributeInstance.IncrementDamageRatio(healthRatio);
            }

            //Shield self if taking damage
            EnemyAttributeShieldSelf shieldAttribute = GetAttribute<EnemyAttributeShieldSelf>();
            if (shieldAttribute)
            {
                shieldAttribute.TryActivateShield(healthRatio);
            }
        }

        private void OnSpawn(ISpawn spawn)
        {
            if (spawn == null) return;
            
            // With an echo attribute, every spawn is repeated once after echoDelay.
            if (GetAttribute<EnemyAttributeEcho>())
            {
                EnemyBehaviour.StartCoroutine(DelayedSpawn(spawn));
            }
        }

        private IEnumerator DelayedSpawn(ISpawn spawn)
        {
            yield return echoDelay;
            // Spawn(false) is used for the repeat; the null-conditional guards a spawn that has
            // since become null.
            spawn?.Spawn(false);
        }

        public void OnDeath(EnemyHitReceiver enemyHitReceiver)
        {
            //Split on death
            EnemyAttributeSplit splitAttribute = GetAttribute<EnemyAttributeSplit>();
            if (splitAttribute)
            {
                splitAttribute.ShowSplitEnemies(EnemyBehaviour, EnemyPrefabReference.EnemyPrefab);
            }
            
            //Execute clean up for all attribute instances
            foreach (EnemyAttribute attribute in attributeInstances)
            {
                attribute.CleanUp();
            }
            
            foreach (ISpawn spawnAction in spawnActions)
            {
                spawnAction.SpawnEvent -= OnSpawn;
            }
            
            EnemyHitReceiver.HitReceivedEvent -= OnHitReceived;
            EnemyHitReceiver.DeathEvent       -= OnDeath;

            RemoveEliteEnemy();
        }

        /// <summary>
        /// Public so a caller can free the elite slot without a full death; removing an absent
        /// enemy has no effect.
        /// </summary>
        public void RemoveEliteEnemy()
        {
            eliteEnemies.Remove(EnemyBehaviour);
        }

        /// <summary>
        /// Returns the first matching attribute in creation order, or null when none matches.
        /// </summary>
        public T GetAttribute<T>() where T : EnemyAttribute
        {
            foreach (EnemyAttribute attribute in attributeInstances)
            {
                T castAttribute = EnemyAttribute.GetAttributeType<T>(attribute);
                if (castAttribute)
                {
                    return castAttribute;
                }
            }

            return null;
        }

        public bool HasShieldAttribute()
        {
            EnemyAttributeShieldSelf shieldAttribute = GetAttribute<EnemyAttributeShieldSelf>();
            // True only while the shield attribute exists and reports itself active.
            return shieldAttribute && shieldAttribute.Active;
        }
    }
}
