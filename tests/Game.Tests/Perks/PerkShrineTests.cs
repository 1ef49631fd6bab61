using System.Collections.Generic;
using System.Linq;
using PlayerLogic;
using Tests.Rooms;
using UnityEngine;
using Xunit;
using PerkType = PerkDataPermanent.PermanentPerkType;

namespace Tests.Perks
{
    /// <summary>
    /// The perk shrine: its orbs offer perks, one pick grants one and spends the group, the reroller
    /// and the vendor charge essence.
    /// </summary>
    public class PerkShrineTests : GameTest
    {
        private static PerkOrb[] Orbs(PerkOrbController controller) => Host.Get<PerkOrb[]>(controller, "perkOrbs");

        private static PlayerLogic.Player World()
        {
            PlayerLogic.Player player = RoomsRig.World();
            PerkRig.PerkIcons();
            return player;
        }

        [Fact]
        public void PickingAnOrbGrantsItsPerkAndSpendsTheShrine()
        {
            World();
            PerkOrbController shrine = PerkRig.Shrine(new Vector3(0, 0, 3));
            Engine.Step();
            PerkOrb[] orbs = Orbs(shrine);
            Assert.Equal(3, orbs.Select(o => o.PerkOrbType).Distinct().Count());

            WeaponPickUp prefab = PlayerRig.WeaponPrefab("Sword");
            prefab.DurabilityStats.TotalDurability = 100;
            WeaponPickUp sword = Object.Instantiate(prefab, new Vector3(2, 0, 2), Quaternion.identity);
            Engine.Step();
            // The controller's own way of giving an orb its perk, so the pick is a known one.
            orbs[1].InitOrb(PerkType.WeaponMastery);
            PerkType picked = orbs[1].PerkOrbType;
            orbs[1].Activate();
            Engine.Step();

            Assert.Equal(0, PlayerLogic.Player.PlayerStats.PermanentPerkLevels[picked]);
            Assert.True(PlayerLogic.Player.HasPermanentPerkType(picked));
            Assert.Contains(picked, PlayerLogic.Player.PlayerStats.GuaranteedSelectedPerks);
            Assert.All(orbs, o => Assert.True(o.Deactivated));
            Assert.False(Host.Get<Collider>(shrine, "perkRerollerTrigger").enabled);
            // The weapon hears the pick through GameSession and scales its durability (110%).
            Assert.Equal(110, sword.DurabilityStats.TotalDurability);
            AssertNoExceptions();
        }

        [Fact]
        public void UsingTheRerollerPaysEssenceForANewOfferUntilAPick()
        {
            World();
            PerkOrbController shrine = PerkRig.Shrine(new Vector3(0, 0, 3));
            Engine.Step();
            PerkOrb[] orbs = Orbs(shrine);
            var first = orbs.Select(o => o.PerkOrbType).ToList();
            int cost = MathFormulas.GetPerkRerollCost();
            PlayerInventory.Essence = cost + 5;
            // The player walks up to the reroller (the reroller ignores touches in its first half second).
            Engine.Run(40);

            Global.GameInput.FindAction("Player/Use").Press();
            Engine.Step();
            Global.GameInput.FindAction("Player/Use").Release();
            Engine.Step();

            Assert.Equal(5, PlayerInventory.Essence);
            // A reroll draws perks not shown before.
            Assert.Empty(orbs.Select(o => o.PerkOrbType).Intersect(first));

            // Too little essence: nothing changes.
            var second = orbs.Select(o => o.PerkOrbType).ToList();
            Engine.Run(40);
            shrine.GetComponentInChildren<PerkReroller>().RerollPerks();
            Assert.Equal(second, orbs.Select(o => o.PerkOrbType).ToList());
            Assert.Equal(5, PlayerInventory.Essence);

            // After a pick the reroller switches itself off.
            PlayerInventory.Essence = cost * 2;
            orbs[0].Activate();
            Engine.Step();
            shrine.GetComponentInChildren<PerkReroller>().RerollPerks();
            Assert.Equal(cost * 2, PlayerInventory.Essence);
            Assert.False(shrine.GetComponentInChildren<PerkReroller>().enabled);
            AssertNoExceptions();
        }

        [Fact]
        public void APickIsOfferedFirstByTheOtherShrines()
        {
            World();
            PerkOrbController first = PerkRig.Shrine(new Vector3(0, 0, 3));
            PerkOrbController second = PerkRig.Shrine(new Vector3(0, 0, 9));
            Engine.Step();
            PerkOrb[] secondOrbs = Orbs(second);
            PerkType picked = Orbs(first)[2].PerkOrbType;
            // The second shrine offers another perk first, as a random draw may.
            secondOrbs[0].InitOrb(picked == PerkType.Ruin ? PerkType.Frenzy : PerkType.Ruin);

            Orbs(first)[2].Activate();
            Engine.Step();

            Assert.Equal(picked, secondOrbs[0].PerkOrbType);
            Assert.DoesNotContain(secondOrbs, o => o.Deactivated);
        }

        [Fact]
        public void TheVendorSellsOnePerkForEssenceOncePerSession()
        {
            World();
            Global.SessionProgressData.IsValid = true;
            PerkOrbController vendor = PerkRig.Shrine(new Vector3(0, 0, 3), vendor: true);
            Engine.Step();
            PerkOrb[] orbs = Orbs(vendor);
            int cost = MathFormulas.GetPerkVendorCost();
            PlayerInventory.Essence = cost - 1;

            orbs[0].Activate();
            Assert.False(orbs[0].Activated);
            Assert.False(PlayerLogic.Player.HasPermanentPerkType(orbs[0].PerkOrbType));

            PlayerInventory.Essence = cost;
            orbs[0].Activate();
            Engine.Step();
            Assert.Equal(0, PlayerInventory.Essence);
            Assert.True(PlayerLogic.Player.HasPermanentPerkType(orbs[0].PerkOrbType));
            Assert.True(Global.SessionProgressData.PerkVendorUsed);

            // A vendor met later in the session has its orbs spent.
            PerkOrbController later = PerkRig.Shrine(new Vector3(0, 0, 9), vendor: true);
            Engine.Step();
            Assert.All(Orbs(later), o => Assert.True(o.Deactivated));
            AssertNoExceptions();
        }
    }
}
