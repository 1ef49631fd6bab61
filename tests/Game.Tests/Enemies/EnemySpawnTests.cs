/*
 * Tests spawning through clip events and the freeze effect. Each test starts from
 * EnemyDeathTests.Level's awake Easy enemy, then attaches a spawner as a child or freezes the
 * enemy with effects built by FreezeEffects. The clip event methods are called directly, and
 * frames are run between calls where timing matters.
 */
using System.Linq;
using EnemyLogic;
using EnemyLogic.Data;
using PlayerLogic;
using UnityEngine;
using Xunit;

namespace Tests.Enemies
{
    /// <summary>
    /// What enemies spawn through their clip events (ISpawn) and the ice that freezes them.
    /// </summary>
    public class EnemySpawnTests : GameTest
    {
        [Fact]
        public void SummonerSpawnsMinionsUpToItsLimitAndTheyDieWithTheArena()
        {
            EnemyBehaviour summoner = EnemyDeathTests.Level();
            var reference = ScriptableObject.CreateInstance<EnemyPrefabReference>();
            // The minion reference points at a plain enemy prefab.
            Host.Set(reference, "enemyPrefab", EnemyRig.Prefab(null));
            // The spawner is a child of the summoner and has a spawn limit of two.
            SpawnMinion spawn = Host.Build("Summoner", go => Host.Add<SpawnMinion>(go, ("enemyPrefabReference", reference), ("spawnLimit", 2)), summoner.transform).GetComponent<SpawnMinion>();
            EnemyBehaviour[] Minions() => Object.FindObjectsOfType<EnemyBehaviour>().Where(e => e != summoner && !e.IsDead).ToArray();
            // ArenaInProgress is set so the minions belong to the arena; clearing it later is what
            // removes them.
            GameSession.ArenaInProgress = true;

            // The summon clip's event, twice in one frame (one counts), then twice more.
            spawn.UnityEvent_SpawnMinion();
            // Two calls in the same frame produce only one minion.
            spawn.UnityEvent_SpawnMinion();
            Assert.Single(Minions());
            // Two frames between calls let each call count. Three calls in all leave two minions,
            // so the last one is refused by the limit.
            for (int i = 0; i < 2; i++)
            {
                Engine.Run(2);
                spawn.UnityEvent_SpawnMinion();
            }
            EnemyBehaviour[] minions = Minions();
            Assert.Equal(2, minions.Length);
            Assert.All(minions, m => Assert.Equal(EnemyType.Minion, m.EnemyType));
            Assert.All(minions, m => Assert.True(Vector3.Distance(m.transform.position, summoner.transform.position) < 0.21f));

            // A dead minion frees a slot, so the next event brings the living count back to two.
            minions[0].Die();
            Engine.Run(2);
            spawn.UnityEvent_SpawnMinion();
            Assert.Equal(2, Minions().Length);

            // Clearing the flag is enough, with no frame step, to leave no living minion.
            GameSession.ArenaInProgress = false;
            Assert.Empty(Minions());
            AssertNoExceptions();
        }

        [Theory]
        [InlineData(1f, 1)]
        [InlineData(0f, 0)]
        public void SpawnGameObjectDropsItsPrefabOnTheFloorByItsChance(float chance, int spawned)
        {
            EnemyBehaviour enemy = EnemyDeathTests.Level();
            GameObject acid = Host.Prefab("Acid", null);
            SpawnGameObject spawn = Host.Build("Spitter", go => Host.Add<SpawnGameObject>(go, ("prefab", acid), ("spawnChance", chance)), enemy.transform).GetComponent<SpawnGameObject>();
            int events = 0;
            spawn.SpawnEvent += _ => events++;

            // With chance 1 this call makes one drop and fires one SpawnEvent; with chance 0 it
            // does neither. Any drop lands within 0.11 of the enemy.
            spawn.UnityEvent_SpawnGameObject();

            Transform[] drops = Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith("Acid")).ToArray();
            Assert.Equal(spawned, drops.Length);
            Assert.Equal(spawned, events);
            Assert.All(drops, d => Assert.True(Vector3.Distance(d.position, enemy.transform.position) <= 0.11f));
            AssertNoExceptions();
        }

        /// <summary>
        /// The freeze effects player (kept until stopped): ice carrying EnemyFreeze over a
        /// TimedActivation, which turns a "Shatter" child on when its time is up.
        /// </summary>
        private static EffectsPlayer FreezeEffects(float time, bool shatter)
        {
            return Host.Build("FreezeEffects", go => Host.Add<EffectsPlayer>(go, ("disableTime", 0f), ("particleEffect",
                Host.Prefab("Ice", ice =>
                {
                    ice.AddComponent<ParticleSystem>();
                    // Shatter starts inactive, so finding it active later shows that the timer ran
                    // out.
                    GameObject[] shown = shatter ? new[] { Host.Child(ice, "Shatter") } : new GameObject[0];
                    System.Array.ForEach(shown, s => s.SetActive(false));
                    var timer = Host.Add<TimedActivation>(ice, ("ObjectsToActivate", shown), ("ObjectsToDeactivate", new GameObject[0]), ("TimeToActivate", time));
                    Host.Add<EnemyFreeze>(ice, ("TimedActivation", timer));
                }).GetComponent<ParticleSystem>()))).GetComponent<EffectsPlayer>();
        }

        /// <summary>
        /// The ice (a freeze effect carrying EnemyFreeze over a TimedActivation) stops the enemy; its
        /// timer runs half as long on an elite, and death breaks it at once.
        /// </summary>
        [Theory]
        [InlineData(false, 60)]
        [InlineData(true, 30)]
        public void FreezeStopsTheEnemyForItsTimeHalvedOnElites(bool elite, int frames)
        {
            EnemyBehaviour enemy = EnemyDeathTests.Level(elite: elite);
            EffectsPlayer effects = FreezeEffects(1f, true);

            // As a frost bolt hits the torso.
            EnemyFreeze.Freeze(EnemyRig.Part(enemy, "Torso").transform, effects);
            EnemyFreeze ice = enemy.GetComponentInChildren<EnemyFreeze>();
            GameObject shatterObject = ice.transform.Find("Shatter").gameObject;
            Assert.True(enemy.GetComponent<EnemyHitReceiver>().IsFrozen);
            Assert.Equal(0f, enemy.GetMoveSpeed());

            // With a 1 s timer, Shatter is still off 5 frames before the expected count and on 5
            // frames after it: 60 frames on a normal enemy, 30 on an elite.
            Engine.Run(frames - 5);
            Assert.False(shatterObject.activeSelf);
            Engine.Run(10);
            Assert.True(shatterObject.activeSelf);

            // Its TimedActivationEvent, as the prefab wires it.
            ice.EndFreeze();
            // Ending the freeze clears IsFrozen and detaches the ice from the enemy.
            Assert.False(enemy.GetComponent<EnemyHitReceiver>().IsFrozen);
            Assert.False(ice.transform.IsChildOf(enemy.transform));
            AssertNoExceptions();
        }

        [Fact]
        public void DeathShattersTheIceAtOnce()
        {
            EnemyBehaviour enemy = EnemyDeathTests.Level();
            EffectsPlayer effects = FreezeEffects(5f, false);
            // Freezing twice still leaves a single EnemyFreeze on the enemy.
            EnemyFreeze.Freeze(enemy.transform, effects);
            EnemyFreeze.Freeze(enemy.transform, effects);
            Engine.Step();
            EnemyFreeze ice = Assert.Single(enemy.GetComponentsInChildren<EnemyFreeze>());
            bool shattered = false;
            // The listener records whether the timer's event fired.
            ice.TimedActivation.TimedActivationEvent.AddListener(() => shattered = true);

            // Death fires the event at once, with no frame step, though the 5 s timer is far from
            // done.
            enemy.Die();

            Assert.True(shattered);
            AssertNoExceptions();
        }
    }
}
