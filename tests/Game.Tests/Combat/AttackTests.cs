/*
 * Tests the attack input on a sword. A swing lands damage and records one melee combo action, and
 * a second swing forms the DoubleStrike combo shown on the indicator and objective HUD. Other
 * cases check that hold time and the weapon's attack type choose the attack, and that a press made
 * during a kick is buffered or dropped depending on how soon it comes.
 */
using HitDetection;
using PlayerActionLogic;
using PlayerLogic;
using UI;
using UnityEngine;
using Xunit;

namespace Tests.Combat
{
    public class AttackTests : CombatTest
    {
        [Fact]
        public void SwingHitsTheTargetAndAComboFillsTheMeterAndCountsOnTheObjectiveHud()
        {
            Begin(PlayerRig.Sword("Sword", 10));
            var indicator = PlayerRig.Hud<ComboIndicator>();
            var objective = PlayerRig.Hud<ComboObjectiveHUD>(("ComboData", PlayerRig.Combo("DoubleStrike")));
            Hitbox blade = PlayerWeaponController.EquippedWeaponContainer.MainHandContent.weaponHitbox;
            Hurtbox target = Tests.Hits.HitRig.Target("Enemy", blade.transform.position);
            int damage = 0;
            // The handler keeps the damage of the last confirmed hit, so a positive value proves
            // that the sweep landed.
            target.ConfirmHitEvent += (_, _, hit) => damage = hit.Damage;

            Tap("Swing");
            // The clip events are called by hand to open and close the active frames, and the
            // blade is swept through the target between them.
            Clip("BeginActiveFrames", "RightSwing");
            Tests.Hits.HitRig.Sweep(blade);
            Clip("EndActiveFrames", "RightSwing");
            Assert.True(damage > 0);
            ComboAction first = Assert.Single(PlayerCombos.ComboActions);
            Assert.Equal((ComboAction.BaseActionType.Attack, ComboAction.SubActionType.Normal, ComboAction.WeaponStyleType.Melee),
                (first.BaseAction, first.SubAction, first.WeaponStyle));

            // DoubleStrike (a normal attack after a normal attack) lets the swing cancel itself.
            Tap("Swing");
            Assert.Equal(2, PlayerCombos.ComboActions.Count);
            Assert.True(PlayerCombos.PriorityComboPerformed(PlayerRig.Combo("DoubleStrike")));
            Assert.True(ComboIndicator.Active);
            Assert.StartsWith("DoubleStrike", indicator.BonusText.text);
            Assert.Equal(1, ComboObjectiveHUD.CombosExecutedTotal);
            AssertNoExceptions();
        }
    
        [Theory]
        [InlineData(WeaponPickUp.WeaponAttackType.Normal, 0f, ComboAction.SubActionType.Normal, 3)]
        [InlineData(WeaponPickUp.WeaponAttackType.Normal, 0.8f, ComboAction.SubActionType.Normal, 5)]
        [InlineData(WeaponPickUp.WeaponAttackType.Normal, 2.1f, ComboAction.SubActionType.Whirlwind, 1)]
        [InlineData(WeaponPickUp.WeaponAttackType.Thrust, 0f, ComboAction.SubActionType.Thrust, 6)]
        [InlineData(WeaponPickUp.WeaponAttackType.Whirlwind, 0f, ComboAction.SubActionType.Whirlwind, 1)]
        public void TheHoldTimeAndWeaponChooseTheAttack(WeaponPickUp.WeaponAttackType attackType, float hold, ComboAction.SubActionType expected, int attackState)
        {
            Begin(PlayerRig.Sword("Sword", 10, attackType));

            Input("Swing").Press();
            Engine.Step();
            // Hold frames are the hold times 60, rounded: 0.8 s gives 48 frames and keeps a Normal
            // attack (Attack State 5 instead of 3 for a tap), while 2.1 s gives 126 frames and
            // becomes a Whirlwind. Thrust and Whirlwind weapons give their own attack with no
            // hold.
            Host.StepUntil(() => false, Mathf.RoundToInt(hold * 60f));
            Input("Swing").Release();
            Engine.Step();

            // ^1 picks the last recorded combo action, which is the one this release produced.
            Assert.Equal(expected, PlayerCombos.ComboActions[^1].SubAction);
            Assert.Equal(attackState, IK.GetInteger("Attack State"));
            Assert.Equal(expected == ComboAction.SubActionType.Whirlwind, IK.GetBool("Whirlwinding"));
            AssertNoExceptions();
        }

        [Theory]
        [InlineData(3, false)]
        [InlineData(20, true)]
        public void APressDuringAnotherActionIsBufferedUntilItEndsUnlessTooSoon(int framesAfterKick, bool attacks)
        {
            Begin(PlayerRig.Sword("Sword", 10));
            Tap("Kick");
            // Three frames into the kick the swing press is dropped, while at 20 frames it is kept
            // until the kick's clip ends; in both cases the kick is still running after the tap.
            Host.StepUntil(() => false, framesAfterKick);

            Tap("Swing");
            Assert.True(PlayerActionController.InAction<PlayerActionKick>());
            PlayerRig.EndClip(Player);
            Engine.Step();

            Assert.Equal(attacks, PlayerActionController.InAction<PlayerActionAttack>());
            AssertNoExceptions();
        }
    }
}
