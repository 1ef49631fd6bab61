/*
 * Builds a world holding one permanent perk level and two challenge orb pick-ups, then opens the
 * stats screen. It checks the perk tab and orb tabs listed under the screen's roots, and the text
 * the shared tooltip shows when a tab is highlighted. The tooltip is built before the engine step
 * and before the screen is activated, so it is already in place when the highlight calls write to
 * it.
 */
using System.Linq;
using ChallengeOrbs;
using TMPro;
using Tests.Rooms;
using UI;
using UnityEngine;
using Xunit;

namespace Tests.Perks
{
    /// <summary>
    /// The stats screen lists the perks and challenge orbs held.
    /// </summary>
    public class PerkTabTests : GameTest
    {
        [Fact]
        public void TheStatsScreenShowsEachPerkWithItsLevelAndEachOrbPurgedOrNot()
        {
            RoomsRig.World();
            PerkRig.PerkIcons();
            // Haste at level 2 is what the single perk tab below is expected to show, with its
            // level row active.
            PlayerLogic.Player.PlayerStats.PermanentPerkLevels[PerkDataPermanent.PermanentPerkType.Haste] = 2;
            PlayerLogic.Player.PlayerStats.ChallengeOrbPickUpDatum.Add(new ChallengeOrbPickUpData(PerkRig.Curse(ChallengeOrbData.ChallengeType.EnemyCrit), PerkRig.Boon(ChallengeBuffData.ChallengeBuff.LuckBoost), 12));
            // This pick-up passes true as an extra argument, and the test expects its orb name
            // struck through and its tooltip to say it is purged.
            PlayerLogic.Player.PlayerStats.ChallengeOrbPickUpDatum.Add(new ChallengeOrbPickUpData(PerkRig.Curse(ChallengeOrbData.ChallengeType.DeadlyTraps), PerkRig.Boon(ChallengeBuffData.ChallengeBuff.SpeedBoost), 15, true));
            StatsUI stats = PerkRig.StatsScreen();
            TooltipUI tooltip = Host.Build("TooltipUI", go => Host.Add<TooltipUI>(go,
                ("TooltipText", Host.Child(go, "Text", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>()),
                ("RootTransform", Host.Child(go, "Root").transform))).GetComponent<TooltipUI>();
            Engine.Step();

            StatsUI.Activate(true);

            PerkTab perk = Assert.Single(Host.Get<Transform>(stats, "perkTabsRoot").GetComponentsInChildren<PerkTab>());
            Assert.Equal(PerkDataPermanent.PermanentPerkType.Haste, perk.PermanentPerkType);
            Assert.Contains("Haste", perk.TitleText.text);
            Assert.True(perk.LevelParent.gameObject.activeSelf);
            perk.SetSelectHighlight(true);
            // Highlighting the perk tab is what fills the tooltip with the perk's description;
            // nothing is hovered.
            Assert.Equal(Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.Haste).GetDescription(), tooltip.TooltipText.text);

            ChallengeOrbTab[] orbs = Host.Get<Transform>(stats, "challengeOrbTabRoot").GetComponentsInChildren<ChallengeOrbTab>();
            // Orb tabs come out in the order the pick-ups were added: EnemyCrit first, then
            // DeadlyTraps.
            Assert.Equal(new[] { "EnemyCrit", "DeadlyTraps" }, orbs.Select(o => o.ChallengeNameText.text));
            Assert.Equal(FontStyles.Normal, orbs[0].ChallengeNameText.fontStyle);
            Assert.Equal(FontStyles.Strikethrough, orbs[1].ChallengeNameText.fontStyle);
            orbs[1].SetSelectHighlight(true);
            Assert.Contains("(purged)", tooltip.TooltipText.text);
            AssertNoExceptions();
        }
    }
}
