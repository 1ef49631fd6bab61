/*
 * Drives each class special ability through the ability input and checks the state it enters, the
 * player's invulnerability, its sounds and effect objects, and the HUD timer. It then plays time
 * forward until the ability cools down and is ready again. Further cases check that an attack
 * spends an ability left waiting in Triggered, that a staff capped to one live projectile casts a
 * second time, and that a tap during cooldown does not restart the cooldown.
 */
using System.Linq;
using System.Reflection;
using PlayerActionLogic;
using SpecialAbilities;
using UI;
using UnityEngine;
using Xunit;

namespace Tests.Combat
{
    public class AbilityTests : CombatTest
    {
        /// <summary>Plays frames of a quarter second until the condition holds.</summary>
        private static bool Wait(System.Func<bool> condition)
        {
            // Stops after 400 frames, which is 100 seconds of game time at 0.25 s each, and
            // returns the condition's final value so the caller asserts on it instead of on a
            // timeout.
            for (int i = 0; i < 400 && !condition(); i++)
            {
                Engine.Step(0.25f);
            }
            return condition();
        }

        [Theory]
        [InlineData("Awaken", true)]
        [InlineData("BattleCry", false)]
        [InlineData("BladeDance", false)]
        [InlineData("BloodBoil", true)]
        [InlineData("BoneSaw", true)]
        [InlineData("Charge", false)]
        [InlineData("Doom", false)]
        [InlineData("DragonPunch", false)]
        [InlineData("Dualcast", false)]
        [InlineData("Hoard", true)]
        [InlineData("HolySpirit", false)]
        [InlineData("SmokeBomb", false)]
        [InlineData("TimeStop", false)]
        [InlineData("Vanish", false)]
        public void TheAbilityInputTriggersTheClassAbilityWhichShowsItsEffectAndCoolsDown(string name, bool invulnerable)
        {
            Begin(PlayerRig.Sword("Sword", 10), name);
            var hud = PlayerRig.Hud<SpecialAbilityUI>();
            SpecialAbility ability = PlayerLogic.Player.SpecialAbility;
            Assert.Equal(name, ability.GetType().Name);
            // Only public instance fields declared by the concrete ability class itself are read:
            // its GameObject fields, except BloodExplosionEffect, count as effects, and its
            // AudioSource fields count as sounds.
            FieldInfo[] fields = ability.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            GameObject[] effects = fields.Where(f => f.FieldType == typeof(GameObject) && f.Name != "BloodExplosionEffect")
                .Select(f => (GameObject)f.GetValue(ability)).ToArray();
            AudioSource[] sounds = fields.Where(f => f.FieldType == typeof(AudioSource)).Select(f => (AudioSource)f.GetValue(ability)).ToArray();

            Tap("Ability");

            // An ability with a positive Duration stays Triggered first and the HUD counts that
            // duration down; one without goes straight to cooldown and the HUD shows the cooldown
            // rounded up, so a 4.5 s cooldown reads "5".
            bool lasting = ability.Data.Duration > 0f;
            Assert.Equal(lasting ? SpecialAbility.AbilityState.Triggered : SpecialAbility.AbilityState.OnCooldown, ability.MyState);
            Assert.Equal(invulnerable, PlayerLogic.Player.Invulnerable);
            Assert.All(sounds, sound => Assert.True(sound.isPlaying));
            // DragonPunch skips only this active-effect check; its effects must still be off once
            // it cools down.
            if (name != "DragonPunch")
            {
                Assert.All(effects, effect => Assert.True(effect.activeSelf));
            }
            Assert.True(hud.TimerText.gameObject.activeSelf);
            Assert.Equal(Mathf.CeilToInt(lasting ? ability.Data.Duration : ability.Data.Cooldown).ToString(), hud.TimerText.text);

            // Effects must be off once the cooldown starts, and the timer text must be hidden once
            // the ability is Ready again.
            Assert.True(Wait(() => ability.MyState == SpecialAbility.AbilityState.OnCooldown));
            Assert.All(effects, effect => Assert.False(effect.activeSelf));
            Assert.True(Wait(() => ability.MyState == SpecialAbility.AbilityState.Ready));
            Assert.False(hud.TimerText.gameObject.activeSelf);
            AssertNoExceptions();
        }

        [Theory]
        [InlineData("BladeDance")]
        [InlineData("Charge")]
        public void AnAttackSpendsAnAbilityThatWaitsForIt(string name)
        {
            Begin(PlayerRig.Sword("Sword", 10), name);
            SpecialAbility ability = PlayerLogic.Player.SpecialAbility;
            Tap("Ability");
            Assert.Equal(SpecialAbility.AbilityState.Triggered, ability.MyState);

            // The swing is pressed while the ability is Triggered; one frame later the attack must
            // be running and the ability must be on cooldown.
            Input("Swing").Press();
            Engine.Step();

            Assert.True(PlayerActionController.InAction<PlayerActionAttack>());
            Assert.Equal(SpecialAbility.AbilityState.OnCooldown, ability.MyState);
            AssertNoExceptions();
        }

        [Fact]
        public void AStaffSpecialCappedToOneCastsAgainOnceItsCastHasEnded()
        {
            // A blood ritual staff whose caster allows one live cast at a time.
            WeaponPickUp staff = StaffProcTests.BloodRitualStaff();
            // The projectile cap is written onto the staff's caster before the pickup is prepared
            // and handed to Begin as the starting weapon.
            Host.Set(staff.GetComponentInChildren<ProjectileWeapon>(), "maxProjectiles", 1);
            Host.Prepare(staff.gameObject);
            Begin(staff);
            int hits = 0;
            // The enemy stands 1.5 units ahead of the player on the z axis, and each hit it
            // receives is counted.
            EnemyRig.Build(Player.transform.position + new Vector3(0f, 0f, 1.5f)).GetComponent<EnemyLogic.EnemyHitReceiver>().HitReceivedEvent += _ => hits++;

            // Each pass holds the swing through 50 steps with a condition that never holds,
            // releases it, and then drives the heavy attack clip by hand through its state, its
            // active frames, the cast and its end.
            for (int cast = 0; cast < 2; cast++)
            {
                Input("Swing").Press();
                Host.StepUntil(() => false, 50);
                Input("Swing").Release();
                Engine.Step();
                // The heavy attack clip the animator goes into, its cast event, and its end.
                IK.Play("Heavy Attack");
                Engine.Step();
                Clip("BeginActiveFrames", "HeavyAttack");
                Clip("PerformAction", "CastSpell");
                PlayerRig.EndClip(Player);
            }

            // Two hits mean that the second cast went off after the first cast had ended.
            Assert.Equal(2, hits);
            AssertNoExceptions();
        }

        [Fact]
        public void AnAbilityOnCooldownIgnoresTheInput()
        {
            Begin(PlayerRig.Sword("Sword", 10), "BattleCry");
            SpecialAbility ability = PlayerLogic.Player.SpecialAbility;
            Tap("Ability");
            // After 30 frames the cooldown is running; a second tap that restarted it would leave
            // more time remaining, not less.
            Host.StepUntil(() => false, 30);
            float remaining = ability.GetRemainingCooldown();

            Tap("Ability");

            Assert.True(ability.GetRemainingCooldown() < remaining);
            AssertNoExceptions();
        }
    }
}
