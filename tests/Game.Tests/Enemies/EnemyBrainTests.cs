/*
 * Drives one enemy with a Pursue task through waking, attacking, opening a parry window and losing
 * its target. Each test builds global and session state and the enemy, then adds the player and
 * runs frames before checking the enemy's enabled flag, Target, animator state, attack warning or
 * NavMeshAgent.
 */
using EnemyLogic;
using EnemyLogic.Tasks.Actions;
using UnityEngine;
using Xunit;

namespace Tests.Enemies
{
    public class EnemyBrainTests : GameTest
    {
        [Fact]
        public void EnemyWakesWhenPlayerTrackedThenPursuesAndAttacks()
        {
            GameRig.Global();
            GameRig.Session();
            // With no player built, the enemy stays disabled even after five frames.
            EnemyBehaviour enemy = EnemyRig.Build(Vector3.zero, new Pursue());
            Engine.Run(5);
            Assert.False(enemy.enabled);

            // Building the player is enough to enable the enemy and set its Target, with no frame
            // step in between.
            PlayerLogic.Player player = PlayerRig.Build(new Vector3(0f, 0f, 0.95f));
            Assert.True(enemy.enabled);
            Assert.Same(player.transform, enemy.Target);

            // StepUntil gives up after 600 frames, which fails the assert.
            Assert.True(Host.StepUntil(() => enemy.InAttackState(), 600));
            Engine.Run(20);
            // The Attack state is checked on animator layer 1.
            Assert.True(enemy.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(1).IsName("Attack"));
            // The enemy must have moved past z 0.2 toward the player at z 0.95.
            Assert.True(enemy.transform.position.z > 0.2f);
            AssertNoExceptions();
        }

        [Fact]
        public void BlockAfterAttackWarningOpensParryWindow()
        {
            GameRig.Global();
            GameRig.Session();
            EnemyBehaviour enemy = EnemyRig.Build(Vector3.zero, new Pursue());
            PlayerRig.Build(new Vector3(0f, 0f, 0.95f));
            Assert.True(Host.StepUntil(() => enemy.InAttackState(), 600));
            // Passing true also finds the warning while it is inactive.
            var warning = enemy.GetComponentInChildren<AttackWarning>(true);

            // The attack clip turns the warning on; the player then raises the guard.
            warning.enabled = true;
            Engine.Step();
            // Before the block, the enabled warning alone does not allow a parry.
            Assert.False(warning.CanParry);
            PlayerRig.Action("Player/Block").Press();
            Engine.Run(3);

            Assert.True(warning.CanParry);
            AssertNoExceptions();
        }

        [Fact]
        public void RemovedPlayerStopsEnemy()
        {
            GameRig.Global();
            GameRig.Session();
            EnemyBehaviour enemy = EnemyRig.Build(Vector3.zero, new Pursue());
            PlayerLogic.Player player = PlayerRig.Build(new Vector3(0f, 0f, 0.95f));
            Engine.Run(2);

            // Destroying the player's object must, within one step, disable the enemy, clear its
            // Target and turn off its NavMeshAgent.
            Object.Destroy(player.gameObject);
            Engine.Step();

            Assert.False(enemy.enabled);
            Assert.Null(enemy.Target);
            Assert.False(enemy.GetComponent<UnityEngine.AI.NavMeshAgent>().enabled);
            AssertNoExceptions();
        }
    }
}
