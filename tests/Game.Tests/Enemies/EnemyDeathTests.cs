using EnemyLogic;
using EnemyLogic.Attributes;
using HitDetection;
using PlayerLogic;
using Quests;
using Tests.Rooms;
using UI;
using UnityEngine;
using Xunit;

namespace Tests.Enemies
{
    /// <summary>
    /// What a killed enemy leaves and counts (EnemyBehaviour.OnDeath), and how a hit staggers it.
    /// </summary>
    public class EnemyDeathTests : GameTest
    {
        /// <summary>
        /// The level with an enemy of the given kind (Easy difficulty, round 1: never elite by
        /// chance) awake before the player, its Awake clip over.
        /// </summary>
        internal static EnemyBehaviour Level(EnemyType type = EnemyType.Normal, bool elite = false)
        {
            GameRig.Global();
            Host.Set(GameRig.Session(), "difficulty", GameSession.DifficultyLevel.Easy);
            EnemyBehaviour enemy = EnemyRig.Build(Vector3.zero, go =>
            {
                var data = ScriptableObject.CreateInstance<EnemyAttributeData>();
                Host.Set(data, "hitColorData", ScriptableObject.CreateInstance<HitColorData>());
                Host.Set(go.GetComponent<EnemyBehaviour>(), "attributeData", data);
            });
            enemy.Initialize(type, elite);
            PlayerRig.Build(new Vector3(0f, 0f, 3f));
            Engine.Run(70);
            return enemy;
        }

        private static void Kill(EnemyBehaviour enemy) => EnemyHitTests.Strike(EnemyRig.Part(enemy, "Torso"), 100000);

        /// <summary>
        /// Only essence can drop here (LootData's default weights): 50, doubled for elites and
        /// bosses; minions drop nothing.
        /// </summary>
        [Theory]
        [InlineData(EnemyType.Normal, false, 1)]
        [InlineData(EnemyType.Normal, true, 2)]
        [InlineData(EnemyType.Boss, false, 2)]
        [InlineData(EnemyType.Minion, false, 0)]
        public void KilledEnemyDropsEssenceByItsLootData(EnemyType type, bool elite, int multiplier)
        {
            EnemyBehaviour enemy = Level(type, elite);
            // The level's food table holds essence only.
            Host.Build("FoodController", go => Host.Add<FoodController>(go, ("mazeSpawnableEssences", new System.Collections.Generic.List<MazeSpawnableEssence>
            {
                RoomsRig.Spawnable<MazeSpawnableEssence>(("food", RoomsRig.FoodPrefab(ResourceType.Essence)), ("resourceType", ResourceType.Essence))
            })));
            RoomsRig.Singletons();
            PlayerRig.Single<LootController>(go => Host.Add<LootController>(go, ("spawnableLoot", new MazeSpawnableGameObject[0]), ("spawnableWeapons", new MazeSpawnableGameObject[0])));
            Engine.Step();

            Kill(enemy);
            Engine.Step();

            Assert.True(enemy.IsDead);
            Food[] food = Object.FindObjectsOfType<Food>();
            if (multiplier == 0)
            {
                Assert.Empty(food);
            }
            else
            {
                Food essence = Assert.Single(food);
                Assert.Equal(Mathf.FloorToInt(50 * multiplier * MathFormulas.StandardDifficultyScaleMultiplier(GameSession.AreasCompleted)), essence.FoodValue);
                Assert.Equal(0.25f, essence.transform.position.y, 3);
            }
            AssertNoExceptions();
        }

        /// <summary>
        /// The kill bonus needs a player hit within 5 s; a trap hit within the last second makes it a
        /// trap kill.
        /// </summary>
        [Theory]
        [InlineData("player", "Kill 1x")]
        [InlineData("trap then player", "Trap Kill 1x")]
        [InlineData("none", "")]
        public void KillFillsTheComboMeterOnlyAfterAPlayerHit(string hits, string bonus)
        {
            EnemyBehaviour enemy = Level();
            var indicator = PlayerRig.Hud<ComboIndicator>();
            Engine.Step();

            if (hits == "none")
            {
                // Well past the first 5 s of play, as any level is.
                Engine.Run(300);
                enemy.Die();
            }
            else
            {
                if (hits.StartsWith("trap"))
                {
                    HitData trap = HitData.Default;
                    trap.Damage = 1;
                    trap.Source = HitSource.Trap;
                    enemy.GetComponent<EnemyHitReceiver>().DamageAllBodyParts(trap);
                }
                Kill(enemy);
            }
            Engine.Step();

            Assert.True(enemy.IsDead);
            Assert.Equal(bonus, System.Text.RegularExpressions.Regex.Replace(indicator.BonusText.text ?? "", "<[^>]+>", ""));
            AssertNoExceptions();
        }

        /// <summary>
        /// A kill-enemies quest counts a player kill made with its chosen kind of action.
        /// </summary>
        [Theory]
        [InlineData(ComboAction.BaseActionType.Attack, 4)]
        [InlineData(ComboAction.BaseActionType.Kick, 5)]
        public void KillWithTheQuestsActionCountsDown(ComboAction.BaseActionType lastAction, int left)
        {
            EnemyBehaviour enemy = Level();
            QuestObjectiveHUD hud = Tests.Perks.PerkRig.Quests();
            Engine.Step();
            // As QuestController.ActivateQuest leaves a started kill quest.
            Host.Set(Object.FindObjectOfType<QuestController>(), "activeQuest", new QuestData("DungeonA1", QuestObjectiveData.QuestObjectiveType.KillEnemies, QuestRewardData.QuestRewardType.GoldEssence));
            QuestObjectiveHUD.KillObjectiveType = ComboAction.BaseActionType.Attack;
            QuestObjectiveHUD.ObjectiveCounter = 5;
            PlayerCombos.AddComboAction(new ComboAction { BaseAction = lastAction });

            Kill(enemy);

            Assert.Equal(left, QuestObjectiveHUD.ObjectiveCounter);
            Assert.Equal(left < 5, hud.HUDText.text?.StartsWith("4 enemies to kill") ?? false);
            AssertNoExceptions();
        }

        /// <summary>
        /// A stun under 1 staggers the upper body only, a full stun the whole body; an elite is not
        /// staggered while its poise holds.
        /// </summary>
        [Theory]
        [InlineData(false, 0.5f, false, true)]
        [InlineData(false, 1f, true, true)]
        [InlineData(true, 1f, false, false)]
        public void StunStaggersByItsStrength(bool elite, float stun, bool baseHit, bool upperHit)
        {
            EnemyBehaviour enemy = Level(elite: elite);
            var animator = enemy.GetComponentInChildren<Animator>();
            bool InHit(int layer) => animator.GetCurrentAnimatorStateInfo(layer).IsName("Hit") || animator.GetNextAnimatorStateInfo(layer).IsName("Hit");

            EnemyHitTests.Strike(EnemyRig.Part(enemy, "Torso"), 1, stun);

            Assert.Equal(baseHit, InHit(0));
            Assert.Equal(upperHit, InHit(1));
            Assert.Equal(upperHit, enemy.Stunned);
            Assert.False(enemy.IsDead);
            AssertNoExceptions();
        }
    }
}
