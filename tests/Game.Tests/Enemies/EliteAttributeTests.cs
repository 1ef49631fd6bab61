/*
 * Checks when enemies turn elite and how elite attributes behave. Each test calls Level first to
 * set up the global and session objects with a round and difficulty, then builds enemies and a
 * player, advances frames through Engine, and inspects scale, health, spawned objects or
 * components. Elite status is read from scale through IsElite, since these checks expect an elite
 * enemy to be enlarged. The attribute tests share AuraPrefab and EliteAndSpawnTests.Attributes to
 * give an enemy its attribute prefabs.
 */
using System.Linq;
using ChallengeOrbs;
using EnemyAttributes;
using EnemyLogic;
using StatusLogic;
using Tests.Perks;
using UnityEngine;
using Xunit;

namespace Tests.Enemies
{
    /// <summary>
    /// Becoming elite (EnemyAttributeController) and the attributes elites carry.
    /// </summary>
    public class EliteAttributeTests : GameTest
    {
        /// <summary>
        /// Builds the global rig, writes the round into the shared progress data and the difficulty
        /// into the session's private field by name, then builds the enemy level. The defaults give
        /// Easy in round 1.
        /// </summary>
        private static void Level(GameSession.DifficultyLevel difficulty = GameSession.DifficultyLevel.Easy, int round = 1)
        {
            GameRig.Global();
            // The round is stored before EnemyRig.Level runs, so the level is built with the round
            // already in place.
            Global.SessionProgressData.CurrentRound = round;
            Host.Set(GameRig.Session(), "difficulty", difficulty);
            EnemyRig.Level();
        }

        /// <summary>
        /// The boss test expects scale 1.1 for an elite and 1 otherwise, so 1.05 splits the two
        /// with room for float error.
        /// </summary>
        private static bool IsElite(EnemyBehaviour enemy) => enemy.transform.localScale.x > 1.05f;

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void BossIsEliteWithTheEliteBossesOrb(bool orb)
        {
            Level();
            EnemyBehaviour boss = EnemyRig.Build(Vector3.zero, go => EliteAndSpawnTests.Attributes(go));
            boss.Initialize(EnemyType.Boss);
            PlayerRig.Build(new Vector3(0f, 0f, 3f));
            // The orb is added after the boss is initialized, so the elite change is expected
            // during the frames run below rather than inside Initialize.
            if (orb)
            {
                PlayerLogic.Player.PlayerStats.ChallengeOrbPickUpDatum.Add(new ChallengeOrbPickUpData(
                    PerkRig.Curse(ChallengeOrbData.ChallengeType.EliteBosses), PerkRig.Boon(ChallengeBuffData.ChallengeBuff.LuckBoost), 10));
            }
            Engine.Run(2);

            Assert.Equal(orb ? 1.1f : 1f, boss.transform.localScale.x, 3);
            // Worked numbers: with the orb, health is floor(100 × 2 × EnemyHealthMultiplier);
            // without it, floor(100 × 1 × EnemyHealthMultiplier). The base is 100, and an elite
            // boss doubles it.
            Assert.Equal(Mathf.FloorToInt(100 * (orb ? 2f : 1f) * MathFormulas.EnemyHealthMultiplier), boss.GetComponent<EnemyHitReceiver>().MaxHealth);
            AssertNoExceptions();
        }

        /// <summary>
        /// Of many plain enemies, the difficulty's chance makes elites up to its cap, which grows by
        /// one each round: Easy none in round 1, Hard 2, Medium 1 + 2 in round 3.
        /// </summary>
        [Theory]
        [InlineData(GameSession.DifficultyLevel.Easy, 1, 0)]
        [InlineData(GameSession.DifficultyLevel.Hard, 1, 2)]
        [InlineData(GameSession.DifficultyLevel.Medium, 3, 3)]
        public void DifficultyMakesElitesUpToItsCap(GameSession.DifficultyLevel difficulty, int round, int elites)
        {
            Level(difficulty, round);
            // A fixed seed makes the chance rolls repeat, so the exact elite counts in each data
            // row hold from run to run.
            Random.InitState(7);
            EnemyBehaviour prefab = EnemyRig.Prefab(go => EliteAndSpawnTests.Attributes(go));
            // 150 enemies, one unit apart along x, give enough rolls that the cap rather than the
            // chance limits the count.
            EnemyBehaviour[] enemies = Enumerable.Range(0, 150).Select(i => Object.Instantiate(prefab, new Vector3(i, 0f, 0f), Quaternion.identity)).ToArray();
            PlayerRig.Build(new Vector3(0f, 0f, -50f));
            Engine.Step();

            // Counts the enlarged enemies. With the seed above, Hard in round 1 gives 2 and Medium
            // in round 3 gives 3.
            Assert.Equal(elites, enemies.Count(IsElite));
            AssertNoExceptions();
        }

        /// <summary>
        /// Builds a PoisonAura prefab. An Area child holds a trigger BoxCollider named Cloud with a
        /// poison status trigger, and both are wired into a LingeringAreaOfEffect on Area through
        /// its statusTriggerArea and areaEffect fields.
        /// </summary>
        private static GameObject AuraPrefab()
        {
            return Host.Prefab("PoisonAura", go =>
            {
                GameObject area = Host.Child(go, "Area");
                GameObject cloud = Host.Child(area, "Cloud", typeof(BoxCollider));
                // A trigger collider reports the player entering instead of blocking them, which
                // the poison trigger needs.
                cloud.GetComponent<BoxCollider>().isTrigger = true;
                StatusTriggerPoison poison = cloud.AddComponent<StatusTriggerPoison>();
                Host.Add<LingeringAreaOfEffect>(area, ("statusTriggerArea", poison), ("areaEffect", cloud));
            });
        }

        /// <summary>
        /// The aura rises only with the target within 1 unit, the bolt flies only beyond it; the
        /// spawned object lands at the target wherever it is.
        /// </summary>
        [Theory]
        [InlineData(0.8f, true, false)]
        [InlineData(3f, false, true)]
        public void EliteAttributesActByTheirRange(float distance, bool aura, bool bolt)
        {
            Level();
            // Acid carries no components; it is found later only by its name prefix.
            GameObject acid = Host.Prefab("Acid", null);
            // The aura has a zero cooldown, so it can act as soon as the player is in range. The
            // bolt and the spawner use a fixed 0.5 cooldown.
            EnemyBehaviour enemy = EnemyRig.Build(Vector3.zero, go => EliteAndSpawnTests.Attributes(go,
                Host.Prefab("Aura", a => Host.Add<EnemyAttributeAura>(a, ("CooldownRange", Vector2.zero), ("LingeringAreaOfEffect", AuraPrefab()))).GetComponent<EnemyAttributeAura>(),
                Host.Prefab("Bolts", a => Host.Add<EnemyAttributeProjectile>(a, ("CooldownRange", new Vector2(0.5f, 0.5f)), ("ProjectilePrefab", EnemyRig.Bolt()))).GetComponent<EnemyAttributeProjectile>(),
                Host.Prefab("Spawner", a => Host.Add<EnemyAttributeSpawnObject>(a, ("CooldownRange", new Vector2(0.5f, 0.5f)), ("SpawnPrefab", acid))).GetComponent<EnemyAttributeSpawnObject>()));
            // Passing elite: true makes the enemy elite directly instead of rolling for it.
            enemy.Initialize(elite: true);
            PlayerLogic.Player player = PlayerRig.Build(new Vector3(0f, 0f, distance));

            Engine.Run(40);

            Assert.Equal(aura, enemy.GetComponentInChildren<LingeringAreaOfEffect>() != null);
            // SingleOrDefault also fails the test if more than one projectile exists.
            Projectile shot = Object.FindObjectsOfType<Projectile>().SingleOrDefault();
            Assert.Equal(bolt, shot != null);
            if (bolt)
            {
                // The bolt must point from the enemy's head toward the player to within one
                // degree.
                Assert.True(Vector3.Angle(shot.transform.forward, player.transform.position - enemy.GetHeadPosition()) < 1f);
            }
            // Exactly one Acid object must exist in both rows, within 0.11 of the player, whether
            // the player stands at 0.8 or at 3 units.
            GameObject spawned = Assert.Single(Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith("Acid")).Select(t => t.gameObject));
            Assert.True(Vector3.Distance(spawned.transform.position, player.transform.position) <= 0.11f);
            AssertNoExceptions();
        }

        [Fact]
        public void AuraHurtsAfterItsGraceAndFadesWhenTheEliteDies()
        {
            Level();
            EnemyBehaviour enemy = EnemyRig.Build(Vector3.zero, go => EliteAndSpawnTests.Attributes(go,
                Host.Prefab("Aura", a => Host.Add<EnemyAttributeAura>(a, ("CooldownRange", Vector2.zero), ("LingeringAreaOfEffect", AuraPrefab()))).GetComponent<EnemyAttributeAura>()));
            enemy.Initialize(elite: true);
            // At 0.1 units the player stands well inside the aura's 1-unit range.
            PlayerLogic.Player player = PlayerRig.Build(new Vector3(0f, 0f, 0.1f));
            // A poison receiver on the player gives the cloud's poison trigger something to act
            // on.
            player.gameObject.AddComponent<StatusReceiverPoison>();
            // After 30 frames health is still full, because the aura's grace period has not yet
            // passed.
            Engine.Run(30);
            float health = PlayerLogic.Player.PlayerHealth.GetHealthRatio();
            Assert.Equal(1f, health);

            Engine.Run(60);
            Assert.True(PlayerLogic.Player.PlayerHealth.GetHealthRatio() < health);

            // After the elite dies and 70 frames run, the aura must be gone from the enemy's
            // children.
            enemy.Die();
            Engine.Run(70);
            Assert.Null(enemy.GetComponentInChildren<LingeringAreaOfEffect>());
            AssertNoExceptions();
        }

        [Fact]
        public void SplittingEliteBreaksIntoTwoSmallerMinionsThatDoNotSplit()
        {
            Level();
            // The split attribute makes its copies through an EnemyPrefabReference. The reference
            // is created first so the prefab can hold it, then pointed back at that same prefab.
            var reference = ScriptableObject.CreateInstance<EnemyLogic.Data.EnemyPrefabReference>();
            EnemyBehaviour prefab = EnemyRig.Prefab(go =>
            {
                EliteAndSpawnTests.Attributes(go, Host.Prefab("Split", a => a.AddComponent<EnemyAttributeSplit>()).GetComponent<EnemyAttributeSplit>());
                Host.Set(go.GetComponent<EnemyBehaviour>(), "prefabReference", reference);
            });
            Host.Set(reference, "enemyPrefab", prefab);
            EnemyBehaviour elite = Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
            elite.Initialize(elite: true);
            PlayerRig.Build(new Vector3(0f, 0f, 3f));
            Engine.Run(2);

            elite.Die();
            Engine.Run(2);

            EnemyBehaviour[] copies = Object.FindObjectsOfType<EnemyBehaviour>().Where(e => e != elite).ToArray();
            // Each of the two copies must be a Minion at scale 0.75, with floor(100 × 0.5 ×
            // EnemyHealthMultiplier) health, placed 0.15 units from the elite's spot.
            Assert.Equal(2, copies.Length);
            foreach (EnemyBehaviour copy in copies)
            {
                Assert.Equal(EnemyType.Minion, copy.EnemyType);
                Assert.Equal(0.75f, copy.transform.localScale.x, 3);
                Assert.Equal(Mathf.FloorToInt(100 * 0.5f * MathFormulas.EnemyHealthMultiplier), copy.GetComponent<EnemyHitReceiver>().MaxHealth);
                Assert.Equal(0.15f, Vector3.Distance(copy.transform.position, Vector3.zero), 3);
            }

            // Killing a copy adds no new enemies. The dead elite and both copies remain, three in
            // total, so minions do not split again.
            copies[0].Die();
            Engine.Run(2);
            Assert.Equal(3, Object.FindObjectsOfType<EnemyBehaviour>().Length);
            AssertNoExceptions();
        }
    }
}
