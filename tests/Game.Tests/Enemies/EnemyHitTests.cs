/*
 * Provides helpers that other enemy tests use: AwakeEnemy builds a level with an awake enemy, and
 * Strike lands a player weapon hit on one body part. The single test here checks that a huge torso
 * blow kills the enemy, severs its head, adds to the global kill count and leaves objects under
 * TempObjects.
 */
using EnemyLogic;
using HitDetection;
using Tests.Hits;
using UnityEngine;
using Xunit;

namespace Tests.Enemies
{
    public class EnemyHitTests : GameTest
    {
        /// <summary>
        /// Builds global and session state and the enemy level, then an enemy at the origin with
        /// optional setup and a player 3 units away, and runs two frames.
        /// </summary>
        internal static EnemyBehaviour AwakeEnemy(System.Action<GameObject> setup = null)
        {
            GameRig.Global();
            GameRig.Session();
            EnemyRig.Level();
            EnemyBehaviour enemy = EnemyRig.Build(Vector3.zero, setup);
            PlayerRig.Build(new Vector3(0f, 0f, 3f));
            Engine.Run(2);
            return enemy;
        }

        /// <summary>The player's weapon swung through the given body part.</summary>
        internal static void Strike(BodyPart part, int damage, float stun = 0f)
        {
            HitboxActivator sword = HitRig.Attacker("Sword", damage);
            // The stun is set on the weapon's HitData, which is then assigned back to the sword.
            HitData hitData = sword.HitData;
            hitData.Stun = stun;
            sword.HitData = hitData;
            // Moving the sword onto the part and sizing its box like a body part makes the sweep
            // overlap that part.
            sword.transform.position = part.transform.position;
            sword.GetComponentInChildren<BoxCollider>().size = EnemyRig.BodyPartSize;
            sword.SetHitSource(HitSource.Player, "Player");
            sword.enabled = true;
            HitRig.Sweep(sword.GetComponentInChildren<Hitbox>());
        }

        [Fact]
        public void KillingBlowOnTorsoKillsEnemy()
        {
            EnemyBehaviour enemy = AwakeEnemy(go => Host.Set(go.GetComponent<EnemyHitReceiver>(), "bloodData", EnemyRig.Blood()));
            // The kill count is global, so the test compares it against its value before the
            // strike.
            int kills = PlayerLogic.Player.TotalKills;

            Strike(EnemyRig.Part(enemy, "Torso"), 1000);
            Engine.Step();

            Assert.True(enemy.IsDead);
            Assert.False(enemy.enabled);
            Assert.True(EnemyRig.Part(enemy, "Head").IsSevered);
            Assert.Equal(kills + 1, PlayerLogic.Player.TotalKills);
            Assert.True(GameObject.Find("TempObjects").transform.childCount > 0);
            AssertNoExceptions();
        }
    }
}
