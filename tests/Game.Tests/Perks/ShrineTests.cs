/*
 * Builds a world with a small loot table and tests objects that cost essence: crafting anvils, a
 * potion shrine, the stat upgrade statue with its thrown food offering, and a sin token. Each test
 * sets essence to a known amount taken from MathFormulas, then checks what is left, what was
 * spawned and the counters in session progress. PressUse gives one full press and release of the
 * Use action across two steps, and Crafted gathers the rarities of the items lying in the level.
 */
using System.Linq;
using PlayerLogic;
using Tests.Rooms;
using UnityEngine;
using Xunit;
using ItemRarity = ItemStats.ItemRarity;

namespace Tests.Perks
{
    /// <summary>
    /// The shrines that trade essence: the anvil crafts, the potion shrine sells potions, the
    /// sinful offering raises stats; a sin token is collected.
    /// </summary>
    public class ShrineTests : GameTest
    {
        private static void Loot()
        {
            // One boots equipment prefab and one sword weapon prefab, the only items the anvils
            // can craft here.
            RoomsRig.Loot(new[] { RoomsRig.EquipmentPrefab("Boots", Equipment.EquipmentType.Boots) }, new[] { RoomsRig.WeaponPrefab("Sword", 10) });
        }

        private static void PressUse()
        {
            // Press and release each get their own step, so the action is seen pressed for one
            // frame and then released.
            Global.GameInput.FindAction("Player/Use").Press();
            Engine.Step();
            Global.GameInput.FindAction("Player/Use").Release();
            Engine.Step();
        }

        /// <summary>
        /// The rarities of the items lying in the level (the player's starting weapon left out).
        /// </summary>
        private static ItemRarity[] Crafted()
        {
            // Both equipment and weapon pickups are gathered; the starting weapon is left out by
            // its name.
            return Object.FindObjectsOfType<Equipment>().Select(e => e.ItemStats.MyItemRarity)
                .Concat(Object.FindObjectsOfType<WeaponPickUp>().Where(w => w.name != "StartingWeapon").Select(w => w.ItemStats.MyItemRarity)).ToArray();
        }

        [Fact]
        public void UsingTheAnvilCraftsAnItemOnEachPlatformForEssence()
        {
            RoomsRig.World();
            Loot();
            CraftingAnvil anvil = PerkRig.Anvil();
            // The cost for a multiplier of 1. Essence is set 7 above it, so the deduction can be
            // checked exactly.
            int cost = MathFormulas.GetCraftingCost(1);
            PlayerInventory.Essence = cost + 7;
            Engine.Run(40);

            PressUse();

            Assert.Equal(7, PlayerInventory.Essence);
            ItemRarity[] items = Crafted();
            // Two items come out, one per platform, both of at least Legendary rarity.
            Assert.Equal(2, items.Length);
            Assert.All(items, r => Assert.True(r >= ItemRarity.Legendary));
            AssertNoExceptions();
        }

        [Fact]
        public void TheLegendaryAnvilNeedsItsUnlockCostsDoubleAndCraftsOnce()
        {
            RoomsRig.World();
            Loot();
            // The legendary anvil is inactive while CaveB5 is not completed. It is destroyed so it
            // neither counts nor crafts later.
            CraftingAnvil locked = PerkRig.Anvil(true);
            Engine.Step();
            Assert.False(locked.gameObject.activeSelf);
            Object.DestroyImmediate(locked.gameObject);

            // Completing CaveB5 is the unlock the second legendary anvil needs to stay active.
            Global.SaveLevelProgress("CaveB5", UI.ProgressBlock.ProgressState.VisitedCompleted);
            CraftingAnvil anvil = PerkRig.Anvil(true);
            // The cost uses the legendary multiplier, and essence equals it exactly, so a craft
            // should leave 0.
            int cost = MathFormulas.GetCraftingCost(CraftingAnvil.LegendaryCostMultiplier);
            PlayerInventory.Essence = cost;
            Engine.Run(40);
            anvil.Craft();
            Engine.Step();

            Assert.Equal(0, PlayerInventory.Essence);
            Assert.Equal(new[] { ItemRarity.Godlike, ItemRarity.Godlike }, Crafted());
            // After one craft the legendary anvil deactivates itself.
            Assert.False(anvil.gameObject.activeSelf);
            AssertNoExceptions();
        }

        [Theory]
        [InlineData(PotionShrine.PotionType.Red, 0, true)]
        [InlineData(PotionShrine.PotionType.Blue, 0, true)]
        [InlineData(PotionShrine.PotionType.Red, -1, false)]
        public void PotionShrineSellsAPotionForEssenceUntilTheFlaskIsFull(PotionShrine.PotionType type, int essenceOverCost, bool sold)
        {
            RoomsRig.World();
            PotionShrine shrine = Host.Build("PotionShrine", go => Host.Add<PotionShrine>(go, ("potionType", type))).GetComponent<PotionShrine>();
            PlayerInventory inventory = PlayerLogic.Player.PlayerInventory;
            inventory.HealthPotions = inventory.WizardOils = 0;
            // Each potion type has its own cost formula: health potions for Red, wizard oils for
            // Blue.
            int cost = type == PotionShrine.PotionType.Red ? MathFormulas.GetHealthPotionCost() : MathFormulas.GetWizardOilCost();
            PlayerInventory.Essence = cost + essenceOverCost;

            shrine.BuyPotion();

            Assert.Equal(sold ? 1 : 0, type == PotionShrine.PotionType.Red ? inventory.HealthPotions : inventory.WizardOils);
            // A sale leaves 0 essence. Without one, essence stays at cost minus 1; for example a
            // cost of 50 leaves 49.
            Assert.Equal(sold ? 0 : cost - 1, PlayerInventory.Essence);

            // A full flask buys nothing.
            inventory.HealthPotions = inventory.WizardOils = PlayerInventory.PotionMax;
            // Essence covers the cost exactly, so only the full flask can stop the sale.
            PlayerInventory.Essence = cost;
            shrine.BuyPotion();
            Assert.Equal(cost, PlayerInventory.Essence);
            AssertNoExceptions();
        }

        [Fact]
        public void TheSinfulOfferingBoughtRaisesTheSinLevelAndTheStatsWhenEaten()
        {
            RoomsRig.World();
            StatUpgrade statue = Host.Build("StatUpgrade", go => go.AddComponent<StatUpgrade>()).GetComponent<StatUpgrade>();
            // Attack is read before the purchase, so the rise can be checked after the offering is
            // eaten.
            int attack = PlayerLogic.Player.PlayerStats.AttackTotal;
            int cost = MathFormulas.GetStatUpgradeCost();
            PlayerInventory.Essence = cost;
            Engine.Run(40);

            statue.UpgradeStats();

            // Buying takes the whole cost, which was set as the player's entire essence.
            Assert.Equal(0, PlayerInventory.Essence);
            // The offering is thrown from the camera and falls at the player's feet (no gravity here).
            Food offering = Object.FindObjectsOfType<Food>().Single();
            // The offering is placed right by the player instead of waiting for it to fall.
            offering.transform.position = new Vector3(0, 0, 0.25f);
            // Waits up to 600 steps for the offering to be eaten and counted in session progress.
            Assert.True(Host.StepUntil(() => Global.SessionProgressData.SinfulOfferings == 1, 600));
            Assert.True(PlayerLogic.Player.PlayerStats.AttackTotal > attack);
            AssertNoExceptions();
        }

        [Fact]
        public void ASinTokenCollectedCountsOnceAndIsGone()
        {
            RoomsRig.World();
            // The token is built with its trigger, a model to hide, a collect effect, a float loop
            // and a drop sound. The effect starts inactive, so the test can see collecting switch
            // it on.
            SinToken token = Host.Build("SinToken", go =>
            {
                Host.Add<SinToken>(go,
                    ("TriggerCollider", go.AddComponent<SphereCollider>()),
                    ("ObjectsToDisable", new[] { Host.Child(go, "Model") }),
                    ("CollectEffect", Host.Child(go, "CollectEffect")),
                    ("FloatLoop", go.AddComponent<FloatLoop>()),
                    ("DropSfx", RoomsRig.Sfx("Drop")));
                go.transform.Find("CollectEffect").gameObject.SetActive(false);
            }).GetComponent<SinToken>();
            Engine.Step();

            // Collect is called twice; the count below expects only one of the calls to take
            // effect.
            token.Collect();
            token.Collect();

            Assert.Equal(1, Global.SessionProgressData.SinTokens);
            Assert.True(token.transform.Find("CollectEffect").gameObject.activeSelf);
            // The destroyed token compares as false, so this waits up to 200 steps for it to be
            // removed.
            Assert.True(Host.StepUntil(() => !token, 200));
            AssertNoExceptions();
        }
    }
}
