using Tests.Menus;
using UI;
using UnityEngine;

/// <summary>
/// The stats screen as the game UI scene holds it: a stat row (with its durability bar) for each
/// slot and total, the special ability entry, the orb and perk tab roots with the perk tab prefab,
/// and its canvas root, hidden until opened.
/// </summary>
public static class StatsUIRig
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

    public static StatsUI Build()
    {
        GameObject perkPrefab = Host.Prefab("PerkTab", go => Host.Add<PerkTab>(go,
            ("TitleText", MenuRig.Text(go, "Title")), ("LevelText", MenuRig.Text(go, "Level")), ("PerkImage", MenuRig.Image(go, "Image")),
            ("PerkBorder", MenuRig.Image(go, "Border")), ("SelectHighlight", MenuRig.Image(go, "Select"))));
        return Host.Build("StatsUI", go =>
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
    }
}
