using PlayerLogic;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Menus
{
    public class StatsScreenTests : GameTest
    {
        private static StatTab Row(GameObject parent, string name)
        {
            StatTab tab = MenuRig.StatTab(parent, name);
            GameObject bar = Host.Child(tab.gameObject, "Durability", typeof(RectTransform), typeof(Animator), typeof(CanvasGroup));
            tab.DurabilityProgressBar = Host.Add<ProgressBar>(bar,
                ("emptyBar", bar.GetComponent<RectTransform>()),
                ("fillBar", Host.Child(bar, "Fill", typeof(RectTransform)).GetComponent<RectTransform>()),
                ("barImage", MenuRig.Image(bar, "Image")));
            return tab;
        }

        [Fact]
        public void StatsScreenShowsThePlayersStatTotalsAndWeapons()
        {
            GameRig.Global();
            GameRig.Session();
            PlayerRig.Build();
            Engine.Step();
            GameObject perkPrefab = Host.Prefab("PerkTab", go => Host.Add<PerkTab>(go,
                ("TitleText", MenuRig.Text(go, "Title")), ("LevelText", MenuRig.Text(go, "Level")), ("PerkImage", MenuRig.Image(go, "Image")),
                ("PerkBorder", MenuRig.Image(go, "Border")), ("SelectHighlight", MenuRig.Image(go, "Select"))));
            StatsUI stats = Host.Build("StatsUI", go =>
            {
                GameObject canvas = MenuRig.Empty(go, "Canvas");
                var fields = new[] { "weaponSlot1", "weaponSlot2", "helmet", "armor", "boots", "gloves", "health", "luck", "attack", "defense", "speed", "sinLevel" };
                StatsUI ui = go.AddComponent<StatsUI>();
                foreach (string field in fields)
                {
                    Host.Set(ui, field, Row(canvas, field));
                }
                Host.Set(ui, "specialAbilityIcon", MenuRig.Image(canvas, "AbilityIcon"));
                Host.Set(ui, "specialAbilityText", MenuRig.Text(canvas, "AbilityText"));
                Host.Set(ui, "specialAbilityTooltip", MenuRig.Empty(canvas, "AbilityTooltip").AddComponent<SpecialAbilityTooltip>());
                Host.Set(ui, "challengeOrbTabRoot", MenuRig.Empty(canvas, "Orbs").transform);
                Host.Set(ui, "perkTabsRoot", MenuRig.Empty(canvas, "Perks").transform);
                Host.Set(ui, "perkTabPrefab", perkPrefab.GetComponent<PerkTab>());
                Host.Set(ui, "canvasRoot", canvas);
                canvas.SetActive(false);
            }).GetComponent<StatsUI>();
            Engine.Step();

            StatsUI.Activate(true);

            Assert.True(StatsUI.Active);
            Assert.Equal(PlayerLogic.Player.SpecialAbility.Data.name, Host.Get<TMPro.TextMeshProUGUI>(stats, "specialAbilityText").text);
            Assert.Equal($"{PlayerLogic.Player.PlayerStats.HealthTotal}", Host.Get<StatTab>(stats, "health").ValueText.text);
            Assert.EndsWith($"{PlayerLogic.Player.PlayerStats.DefenseTotal}</color>", Host.Get<StatTab>(stats, "defense").ValueText.text);
            Assert.EndsWith($"{PlayerLogic.Player.PlayerStats.AttackTotal}</color>", Host.Get<StatTab>(stats, "attack").ValueText.text);
            Assert.Contains(PlayerWeaponController.AvailableWeaponContainers[0].WeaponPickUp.name, Host.Get<StatTab>(stats, "weaponSlot1").TitleText.text);
            Assert.Equal("--", Host.Get<StatTab>(stats, "helmet").TitleText.text);

            StatsUI.Activate(false);
            Assert.False(StatsUI.Active);
            AssertNoExceptions();
        }
    }
}
