/*
 * Tests elite enemies and their attributes. One test checks an elite's health, size and self
 * shield; the other checks an Echo elite that spits twice at a TargetSetter and whose projectile
 * is destroyed after hitting the player. Attributes must run inside the EnemyRig.Build callback,
 * before Initialize(elite: true), so the enemy holds its attribute data when it starts.
 * Attribute<T> supplies each attribute as a one-component prefab.
 */
using System.Collections.Generic;
using EnemyAttributes;
using EnemyLogic;
using EnemyLogic.Attributes;
using HitDetection;
using UnityEngine;
using Xunit;

namespace Tests.Enemies
{
    public class EliteAndSpawnTests : GameTest
    {
        /// <summary>
        /// Builds an EnemyAttributeData whose list and attributeCount both match the given
        /// attributes, with a fresh HitColorData. It is set into the enemy's private attributeData.
        /// </summary>
        internal static void Attributes(GameObject enemy, params EnemyAttribute[] attributes)
        {
            var data = ScriptableObject.CreateInstance<EnemyAttributeData>();
            Host.Set(data, "enemyAttributes", new List<EnemyAttribute>(attributes));
            Host.Set(data, "attributeCount", attributes.Length);
            Host.Set(data, "hitColorData", ScriptableObject.CreateInstance<HitColorData>());
            Host.Set(enemy.GetComponent<EnemyBehaviour>(), "attributeData", data);
        }

        internal static T Attribute<T>() where T : EnemyAttribute => Host.Prefab(typeof(T).Name, go => go.AddComponent<T>()).GetComponent<T>();

        /// <summary>
        /// Reads the Torso part's current health from its private healthData.
        /// </summary>
        private static int TorsoHealth(EnemyBehaviour enemy) => Host.Get<HealthData>(EnemyRig.Part(enemy, "Torso"), "healthData").CurrentHealth;

        [Fact]
        public void EliteGetsHealthScaleAndShieldThatBlocksAfterHeavyDamage()
        {
            GameRig.Global();
            GameRig.Session();
            EnemyBehaviour enemy = EnemyRig.Build(Vector3.zero, go => Attributes(go, Attribute<EnemyAttributeShieldSelf>()));
            enemy.Initialize(elite: true);
            PlayerRig.Build(new Vector3(0f, 0f, 3f));
            Engine.Run(2);

            // The expected maximum is floor(100 × 4 × EnemyHealthMultiplier); for example, a
            // multiplier of 1.5 gives 600. The elite must also be scaled to 1.2.
            int maxHealth = Mathf.FloorToInt(100 * 4f * MathFormulas.EnemyHealthMultiplier);
            Assert.Equal(maxHealth, enemy.GetComponent<EnemyHitReceiver>().MaxHealth);
            Assert.Equal(1.2f, enemy.transform.localScale.x, 3);
            var shield = enemy.GetComponentInChildren<EnemyAttributeShieldSelf>();
            Assert.False(shield.Active);

            // A strike of half the max health must raise the shield. After one step, a second
            // strike of the same size must leave torso health unchanged, with the enemy blocking.
            EnemyHitTests.Strike(EnemyRig.Part(enemy, "Torso"), maxHealth / 2);
            Assert.True(shield.Active);
            int health = TorsoHealth(enemy);
            Engine.Step();
            EnemyHitTests.Strike(EnemyRig.Part(enemy, "Torso"), maxHealth / 2);

            Assert.Equal(health, TorsoHealth(enemy));
            Assert.True(enemy.IsBlocking);
            AssertNoExceptions();
        }

        [Fact]
        public void EchoingEliteSpitsTwiceAtTargetSetterAndProjectileFliesToIt()
        {
            GameRig.Global();
            GameRig.Session();
            EnemyRig.Level();
            Projectile bolt = EnemyRig.Bolt();
            GameObject player = PlayerRig.Build(new Vector3(0f, 0f, 2f)).gameObject;
            GameObject chest = new GameObject("Chest");
            chest.transform.SetParent(player.transform, false);
            chest.transform.localPosition = new Vector3(0f, 0.8f, 0f);
            Host.Add<TargetSetter>(player, ("target", chest.transform));
            // Spawned after the player: it aims through the player's TargetSetter.
            EnemyBehaviour enemy = EnemyRig.Build(Vector3.zero, go =>
            {
                // The default TargetReceiver is replaced by one on a Mouth child 0.8 up, the chest
                // target's height, so SpawnProjectile aims from mouth to chest.
                Object.DestroyImmediate(go.GetComponent<TargetReceiver>());
                GameObject mouth = Host.Child(go, "Mouth", typeof(TargetReceiver));
                mouth.transform.localPosition = new Vector3(0f, 0.8f, 0f);
                Host.Add<SpawnProjectile>(mouth, ("projectilePrefab", bolt), ("origin", go.transform),
                    ("targetReceiver", mouth.GetComponent<TargetReceiver>()));
                Attributes(go, Attribute<EnemyAttributeEcho>());
            });
            enemy.Initialize(elite: true);
            Engine.Run(2);

            // The spit clip's event.
            enemy.GetComponentInChildren<SpawnProjectile>().UnityEvent_SpawnProjectile();
            // One projectile must exist right after the event, and Echo's second within 30 frames.
            Projectile[] first = Object.FindObjectsOfType<Projectile>();
            Assert.Single(first);
            Engine.Run(30);
            Assert.Equal(2, Object.FindObjectsOfType<Projectile>().Length);
            // The first has flown past z 0.5 toward the player at z 2, and it points at the chest
            // to within one degree.
            Assert.True(first[0].transform.position.z > 0.5f);
            Assert.True(Vector3.Angle(first[0].transform.forward, chest.transform.position - first[0].transform.position) < 1f);

            // A collision with the player's collider at the chest is sent by hand. After 308 more
            // frames, the first projectile must be destroyed.
            first[0].gameObject.SendMessage("OnCollisionEnter", new Collision(PlayerLogic.Player.PlayerCollider, Vector3.zero, new ContactPoint(chest.transform.position, Vector3.back, null, null)));
            Engine.Run(6 + 60 * 5 + 2);
            Assert.False(first[0]);
            AssertNoExceptions();
        }
    }
}
