using EnemyLogic;
using EnemyLogic.Tasks.Actions;
using UnityEngine;
using Xunit;

namespace Tests.Enemies
{
    /// <summary>
    /// The tree's other tasks, each run alone by the enemy's BehaviorTree.
    /// </summary>
    public class EnemyTaskTests : GameTest
    {
        private static EnemyBehaviour Awake(Vector3 player, params BehaviorDesigner.Runtime.Tasks.Task[] tasks)
        {
            GameRig.Global();
            GameRig.Session();
            EnemyBehaviour enemy = EnemyRig.Build(Vector3.zero, tasks);
            PlayerRig.Build(player);
            return enemy;
        }

        /// <summary>
        /// The first phase is a stop; the Awake clip (1 s) keeps it still before that anyway.
        /// </summary>
        [Fact]
        public void WanderStandsStillForItsFirstPhaseThenWalks()
        {
            EnemyBehaviour enemy = Awake(new Vector3(0f, 0f, 20f), new Wander { MinMaxDuration = new Vector2(2f, 2f) });

            Engine.Run(100);
            Assert.False(enemy.InImmobileState());
            Assert.Equal(Vector3.zero, enemy.transform.position);

            Engine.Run(40);
            Assert.NotEqual(Vector3.zero, enemy.transform.position);
            Assert.True(enemy.IsMoving());
            AssertNoExceptions();
        }

        [Fact]
        public void RetreatRunsStraightAwayFromTheTarget()
        {
            EnemyBehaviour enemy = Awake(new Vector3(0f, 0f, 0.5f), new Retreat());

            Engine.Run(90);

            Assert.True(enemy.transform.position.z < -0.5f);
            Assert.Equal(0f, enemy.transform.position.x, 3);
            Assert.True(enemy.IsMoving());
            AssertNoExceptions();
        }

        /// <summary>
        /// Flail only runs for a headless enemy (or under the player's smoke bomb): it wanders and
        /// turns on the spot; otherwise it fails at once and the enemy stands.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void FlailMovesAndSpinsOnlyWhenHeadless(bool headless)
        {
            EnemyBehaviour enemy = Awake(new Vector3(0f, 0f, 20f), new Flail());
            Engine.Run(2);
            if (headless)
            {
                EnemyRig.Part(enemy, "Head").Sever();
            }

            Engine.Run(400);

            Assert.Equal(headless, enemy.transform.position != Vector3.zero);
            Assert.Equal(headless, enemy.transform.rotation != Quaternion.identity);
            Assert.False(enemy.IsDead);
            AssertNoExceptions();
        }
    }
}
