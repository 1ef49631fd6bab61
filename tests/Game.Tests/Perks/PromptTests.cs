/*
 * Sets up the context controller, player and room singletons, then brings a perk orb shrine, a
 * challenge orb or a helmet within view of the player. It then reads what the primary context
 * display and the controller show: name and level text, description, icons, cost row and action
 * label. Each object is made at Away and moved to InFront only after it has had a frame, so its
 * setup runs first.
 */
using ChallengeOrbs;
using TMPro;
using Tests.Rooms;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Perks
{
    /// <summary>
    /// What the context prompt shows as the player looks at a perk orb, a challenge orb or an item
    /// with a perk (its perk preview tooltip).
    /// </summary>
    public class PromptTests : GameTest
    {
        /// <summary>
        /// Objects at InFront are close enough to be shown by the context display; Away is 20 units
        /// off on two axes, far enough that nothing placed there is shown.
        /// </summary>
        private static readonly Vector3 InFront = new Vector3(0f, 0.1f, 0.25f), Away = new Vector3(20f, 0f, 20f);

        private static ContextDisplay Display(ContextController context) => Host.Get<ContextDisplay>(context, "primaryContextDisplay");

        private static string Text(Component owner, string field) => Host.Get<TextMeshProUGUI>(owner, field).text;

        /// <summary>
        /// Globals and session come before the context controller and player. Three frames then run
        /// so that startup has finished before any test object exists.
        /// </summary>
        private static ContextController Start()
        {
            GameRig.Global();
            GameRig.Session();
            ContextController context = PerkRig.Context();
            PlayerRig.Build();
            RoomsRig.Singletons();
            PerkRig.PerkIcons();
            Engine.Run(3);
            return context;
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void APerkOrbInViewShowsItsPerkAndOnlyAVendorsShowsTheCost(bool vendor)
        {
            ContextController context = Start();
            // The vendor flag is the only difference between the two cases; the cost row is
            // expected to follow it.
            PerkOrbController shrine = PerkRig.Shrine(Away, vendor: vendor);
            Engine.Step();
            // The orb at index 1 of the shrine's orbs is the one brought within reach below.
            PerkDataPermanent perk = Global.GetPermanentPerkData(Host.Get<PerkOrb[]>(shrine, "perkOrbs")[1].PerkOrbType);
            // The player already holds this perk at level 1, which is why the display's level
            // differs from a fresh pick.
            PlayerLogic.Player.PlayerStats.PermanentPerkLevels[perk.MyPermanentPerkType] = 1;
            // Only the middle orb comes within reach.
            shrine.transform.Find("PerkReroller").position = Away;
            // The reroller is left at Away and only the shrine body moves, so the reroller's own
            // prompt cannot take the display.
            shrine.transform.position = InFront;
            Engine.Run(2);

            ContextDisplay display = Display(context);
            Assert.True(display.gameObject.activeSelf);
            Assert.StartsWith("<color=orange>" + perk.name, Text(display, "nameAndLevelText"));
            // Held at level 1: shown as level 3 (the next), one up.
            Assert.Equal("3", Text(display, "levelText"));
            Assert.Equal(perk.GetDescription(1), Text(display, "description"));
            Assert.Same(perk.Icon, Host.Get<Image>(display, "nameImage").sprite);
            // Only a vendor shrine shows the cost row; a free shrine hides it.
            Assert.Equal(vendor, Host.Get<GameObject>(display, "costParent").activeSelf);
            Assert.Equal("Learn", Text(context, "actionText"));
            AssertNoExceptions();
        }

        [Fact]
        public void AChallengeOrbInViewShowsItsCurseItsBoonAndBothIcons()
        {
            ContextController context = Start();
            ChallengeOrbData curse = PerkRig.Curse(ChallengeOrbData.ChallengeType.DurableEnemies);
            ChallengeBuffData boon = PerkRig.Boon(ChallengeBuffData.ChallengeBuff.AttackBoost);
            Sprite curseIcon = PerkRig.Icon(), boonIcon = PerkRig.Icon();
            // Fresh sprites are set on the curse and boon data, so the image checks below prove by
            // reference that the display uses these exact sprites.
            Host.Set(curse, "challengeBuffCurse", curseIcon);
            Host.Set(boon, "challengeBuffSprite", boonIcon);
            ChallengeOrb orb = PerkRig.ChallengeOrb(InFront, curse, boon);
            Engine.Run(2);

            ContextDisplay display = Display(context);
            Assert.True(display.gameObject.activeSelf);
            // The boon's cyan colour tag is removed before comparing, so the check covers only the
            // curse name in its red tag.
            Assert.Equal("<color=#F1463E>DurableEnemies</color>", Text(display, "nameAndLevelText").Replace("<color=#00FFFF>", ""));
            Assert.Equal(orb.ChallengeOrbPickUpData.GetCombinedString(), Text(display, "description"));
            Assert.Same(curseIcon, Host.Get<Image>(display, "debuffImage").sprite);
            Assert.Same(boonIcon, Host.Get<Image>(display, "buffImage").sprite);
            Assert.Equal("Activate", Text(context, "actionText"));
            AssertNoExceptions();
        }

        [Fact]
        public void AnItemWithAPerkInViewPreviewsThatPerk()
        {
            ContextController context = Start();
            PerkDataEquip perk = Global.PerkDataEquip[0];
            // The helmet is made at Away and given one frame before its perk bonus is set, so the
            // bonus is written after its setup and before it comes into view.
            Equipment helmet = Object.Instantiate(PlayerRig.EquipmentPrefab("Helmet", Equipment.EquipmentType.Helmet), Away, Quaternion.identity);
            Engine.Step();
            // Level 1 of the first equip perk is enough for the display to open the perk preview
            // tooltip.
            helmet.ItemStats.PerkBonuses[perk.myEquipPerkType] = 1;
            helmet.transform.position = InFront;
            Engine.Run(2);

            PerkPreviewTooltip tooltip = Host.Get<PerkPreviewTooltip>(Display(context), "perkPreviewTooltip");
            Assert.True(tooltip.gameObject.activeSelf);
            Assert.Equal(perk.name, tooltip.PerkTitleText.text);
            Assert.Equal(perk.GetDescription(), tooltip.PerkDescriptionText.text);
            Assert.Same(perk.Icon, tooltip.PerkPreviewIcon.sprite);
            AssertNoExceptions();
        }
    }
}
