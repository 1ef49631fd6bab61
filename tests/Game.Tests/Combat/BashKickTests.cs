/*
 * Checks that a bash dashes the player and hits with a bash hitbox, and that boots and gauntlets
 * add damage to a kick and to an unarmed bash. Strike plays one active-frame window of the current
 * action against a fresh target on the given hitbox and returns the damage it confirmed, so two
 * strikes can be compared.
 */
using HitDetection;
using PlayerActionLogic;
using PlayerLogic;
using SideWeaponLogic;
using UnityEngine;
using Xunit;

namespace Tests.Combat
{
    public class BashKickTests : CombatTest
    {
        /// <summary>One active-frame window of the current action against a target standing on the hitbox.</summary>
        private int Strike(Hitbox hitbox, string eventName)
        {
            // A fixed seed for UnityEngine.Random makes any random roll come out the same in both
            // strikes that a test compares.
            Random.InitState(7);
            Clip("BeginActiveFrames", eventName);
            Hurtbox target = Tests.Hits.HitRig.Target("Enemy", hitbox.transform.position);
            int damage = 0;
            target.ConfirmHitEvent += (_, _, hit) => damage = hit.Damage;
            Tests.Hits.HitRig.Sweep(hitbox);
            Clip("EndActiveFrames", eventName);
            // The target is removed and the clip ended so that the next tap starts a new action
            // against a new target; a strike that confirms no hit returns 0.
            Object.DestroyImmediate(target.gameObject);
            PlayerRig.EndClip(Player);
            return damage;
        }

        [Fact]
        public void BashDashesAndHitsWithTheBashHitbox()
        {
            Begin(PlayerRig.Sword("Sword", 10));
            var movement = Player.GetComponent<PlayerMovementController>();
            Input("Move").SetValue(Vector2.up);

            Tap("Bash");
            Assert.True(PlayerActionController.InAction<PlayerActionBash>());
            Assert.True(movement.IsDashing);
            Assert.Equal(ComboAction.BaseActionType.Bash, PlayerCombos.LastComboAction);

            Hitbox bashHitbox = Host.Get<Hitbox>(Player.GetComponent<PlayerBashController>(), "leftBashHitbox");
            Assert.True(Strike(bashHitbox, "LeftBash") > 0);
            AssertNoExceptions();
        }

        [Fact]
        public void KickHitsAndWornBootsAddTheirDamage()
        {
            Begin(PlayerRig.Sword("Sword", 10));
            PlayerRig.SideWeapons(Player);
            Hitbox kickHitbox = Host.Get<Hitbox>(Player.GetComponent<PlayerActionController>(), "kickHitbox");

            Tap("Kick");
            Assert.Equal(ComboAction.BaseActionType.Kick, PlayerCombos.LastComboAction);
            int barefoot = Strike(kickHitbox, "Kick");

            LegWeaponController.Equip(Equipment.SubEquipmentType.Guillotine);
            Tap("Kick");
            int booted = Strike(kickHitbox, "Kick");

            Assert.True(barefoot > 0);
            // The Guillotine boots must add at least 25 to the barefoot kick; on failure the
            // message shows both values.
            Assert.True(booted >= barefoot + 25, $"{barefoot} -> {booted}");
            AssertNoExceptions();
        }

        [Fact]
        public void WornGauntletsAddTheirDamageToAnUnarmedBash()
        {
            Begin();
            PlayerRig.SideWeapons(Player);
            // Going unarmed runs a swap: 30 frames and then the clip's end, after which no weapon
            // is equipped.
            Tap("EquipUnarmed");
            Host.StepUntil(() => false, 30);
            PlayerRig.EndClip(Player);
            Assert.False(PlayerWeaponController.EquippedWeaponContainer.Equipped);
            Hitbox bashHitbox = Host.Get<Hitbox>(Player.GetComponent<PlayerBashController>(), "rightBashHitbox");

            Tap("Bash");
            int bare = Strike(bashHitbox, "RightBash");
            FistWeaponController.Equip(Equipment.SubEquipmentType.Claws);
            Host.StepUntil(() => false, 40);
            Tap("Bash");
            int clawed = Strike(bashHitbox, "RightBash");

            Assert.True(bare > 0);
            // The claws must add at least 20 to the bare bash.
            Assert.True(clawed >= bare + 20, $"{bare} -> {clawed}");
            AssertNoExceptions();
        }
    }
}
