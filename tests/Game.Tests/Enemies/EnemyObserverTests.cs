/*
 * Tests the EnemyObserver's combat state and culling. Observer builds the global, session, player
 * and room singletons before the observer itself, whose maxEnemies field caps how many culled
 * enemies may show. Combat is read through EnemyObserver's static flag and static events.
 */
using System.Linq;
using EnemyLogic;
using Tests.Rooms;
using UnityEngine;
using Xunit;

namespace Tests.Enemies
{
    public class EnemyObserverTests : GameTest
    {
        private static EnemyObserver Observer(int maxEnemies = 10)
        {
            GameRig.Global();
            GameRig.Session();
            PlayerRig.Build();
            RoomsRig.Singletons();
            return Host.Build("EnemyObserver", go => Host.Add<EnemyObserver>(go, ("maxEnemies", maxEnemies))).GetComponent<EnemyObserver>();
        }

        /// <summary>
        /// Entering combat takes two enemies that can pursue, for a quarter second; it ends 3 s
        /// after the last one stops.
        /// </summary>
        [Theory]
        [InlineData(1, false)]
        [InlineData(2, true)]
        public void TwoAggroedEnemiesPutThePlayerInCombatUntilTheyDie(int count, bool combat)
        {
            Observer();
            // Local handlers count how often the static enter and exit events fire.
            int entered = 0, exited = 0;
            EnemyObserver.PlayerEnteredCombatEvent += () => entered++;
            EnemyObserver.PlayerExitedCombatEvent += () => exited++;
            // The enemies stand 0.8 units in front of the player and 0.2 apart, close enough to
            // pursue.
            EnemyBehaviour[] enemies = Enumerable.Range(0, count).Select(i => EnemyRig.Build(new Vector3(i * 0.2f, 0f, 0.8f))).ToArray();
            // Ten frames fall short of the entry delay. After 20 more, two enemies have put the
            // player in combat, while one enemy alone has not.
            Engine.Run(10);
            Assert.False(EnemyObserver.PlayerIsInCombat);

            Engine.Run(20);
            Assert.Equal(combat, EnemyObserver.PlayerIsInCombat);
            Assert.Equal(combat ? 1 : 0, entered);

            foreach (EnemyBehaviour enemy in enemies)
            {
                enemy.Die();
            }
            // After the deaths, combat still holds at 170 frames and has ended 20 frames later,
            // bracketing the 3 s exit delay.
            Engine.Run(170);
            Assert.Equal(combat, EnemyObserver.PlayerIsInCombat);
            Engine.Run(20);
            Assert.False(EnemyObserver.PlayerIsInCombat);
            Assert.Equal(combat ? 1 : 0, exited);
            AssertNoExceptions();
        }

        /// <summary>
        /// Three enemies in a tile the player can't see, with room for two: plain enemies are
        /// hidden, arena enemies shown up to the cap, unculled ones always.
        /// </summary>
        [Theory]
        [InlineData(CullingType.Normal, 0)]
        [InlineData(CullingType.Arena, 2)]
        [InlineData(CullingType.None, 3)]
        public void CullingHidesEnemiesOutOfSightAndOverTheCap(CullingType type, int shown)
        {
            Observer(maxEnemies: 2);
            // A bare DunGen tile, registered below as each enemy's tile; the player is not in it.
            var tile = Host.Build("Tile", go => go.AddComponent<DunGen.Tile>()).GetComponent<DunGen.Tile>();
            EnemyBehaviour[] enemies = Enumerable.Range(0, 3).Select(i => EnemyRig.Build(new Vector3(i, 0f, 3f))).ToArray();
            foreach (EnemyBehaviour enemy in enemies)
            {
                enemy.CullingType = type;
                EnemyObserver.AddEnemyTile(enemy, tile);
            }

            Engine.Run(2);

            // Culled enemies are deactivated, not removed, so all three stay in AllEnemies.
            Assert.Equal(shown, enemies.Count(e => e.gameObject.activeSelf));
            Assert.Equal(3, EnemyObserver.AllEnemies.Count);
            AssertNoExceptions();
        }
    }
}
