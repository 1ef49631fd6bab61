/*
 * Builds the global, session and player rigs, then the stats UI, opens the screen and checks that
 * its texts mirror the player's ability name, stat totals and first weapon, then closes it again.
 * Each Engine.Step lets a frame pass before the next part is built or read.
 */
using PlayerLogic;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Menus
{
    public class StatsScreenTests : GameTest
    {
        [Fact]
        public void StatsScreenShowsThePlayersStatTotalsAndWeapons()
        {
            GameRig.Global();
            GameRig.Session();
            PlayerRig.Build();
            Engine.Step();
            StatsUI stats = StatsUIRig.Build();
            Engine.Step();

            StatsUI.Activate(true);

            Assert.True(StatsUI.Active);
            // The ability text must match the ability data's asset name exactly.
            Assert.Equal(PlayerLogic.Player.SpecialAbility.Data.name, Host.Get<TMPro.TextMeshProUGUI>(stats, "specialAbilityText").text);
            Assert.Equal($"{PlayerLogic.Player.PlayerStats.HealthTotal}", Host.Get<StatTab>(stats, "health").ValueText.text);
            // Defense and attack values end in a closing rich-text colour tag, so only the tail is
            // compared; health is compared whole.
            Assert.EndsWith($"{PlayerLogic.Player.PlayerStats.DefenseTotal}</color>", Host.Get<StatTab>(stats, "defense").ValueText.text);
            Assert.EndsWith($"{PlayerLogic.Player.PlayerStats.AttackTotal}</color>", Host.Get<StatTab>(stats, "attack").ValueText.text);
            // The slot title holds the weapon's name among other text, hence Contains.
            Assert.Contains(PlayerWeaponController.AvailableWeaponContainers[0].WeaponPickUp.name, Host.Get<StatTab>(stats, "weaponSlot1").TitleText.text);
            Assert.Equal("--", Host.Get<StatTab>(stats, "helmet").TitleText.text);

            StatsUI.Activate(false);
            Assert.False(StatsUI.Active);
            AssertNoExceptions();
        }
    }
}
