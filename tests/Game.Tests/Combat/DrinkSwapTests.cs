/*
 * Tests the drink and swap inputs. A health flask heals when its Drink active frames fire, spends
 * the flask and updates the count text, and wizard oil restores the equipped weapon's durability
 * only when one is held. Each swap input, including the scroll wheel, starts a swap that leaves
 * the expected weapon equipped.
 */
using PlayerActionLogic;
using PlayerLogic;
using UI;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Tests.Combat
{
    public class DrinkSwapTests : CombatTest
    {
        [Fact]
        public void DrinkingAHealthFlaskHealsAndSpendsIt()
        {
            Begin(PlayerRig.Sword("Sword", 10));
            var potionUI = PlayerRig.Hud<PotionUI>();
            // The player first takes 50 damage so that the heal shows as a higher health ratio.
            PlayerLogic.Player.PlayerHealth.TakeDamage(50);
            float hurt = PlayerLogic.Player.PlayerHealth.GetHealthRatio();

            Tap("HealthFlask");
            Assert.True(PlayerActionController.InAction<PlayerActionDrink>());
            // The drink takes effect on the clip's active frames, which are called here by hand.
            Clip("BeginActiveFrames", "Drink");

            Assert.True(PlayerLogic.Player.PlayerHealth.GetHealthRatio() > hurt);
            Assert.Equal(0, PlayerLogic.Player.PlayerInventory.HealthPotions);
            Assert.Equal("x  0", Host.Get<TMPro.TextMeshProUGUI>(potionUI, "healthPotionCount").text);
            AssertNoExceptions();
        }

        [Theory]
        [InlineData(1, 1)]
        [InlineData(0, 0)]
        public void WizardOilRestoresTheWeaponsDurabilityOnlyWhileOneIsHeld(int oils, int restored)
        {
            Begin(PlayerRig.Sword("Sword", 10));
            PlayerRig.Hud<PotionUI>();
            PlayerLogic.Player.PlayerInventory.WizardOils = oils;
            DurabilityStats durability = PlayerWeaponController.EquippedWeaponContainer.WeaponPickUp.DurabilityStats;
            // Durability is set to half the total, rounded down by integer division (101 gives
            // 50), so that a restore can show.
            Host.Set(durability, "currentDurability", durability.TotalDurability / 2);
            int worn = durability.CurrentDurability;

            Tap("WizardOil");
            Clip("BeginActiveFrames", "Drink");

            // Restoration is mapped to 1 or 0 to match the case, and the oil count must be 0 in
            // both cases.
            Assert.Equal(restored, durability.CurrentDurability > worn ? 1 : 0);
            Assert.Equal(0, PlayerLogic.Player.PlayerInventory.WizardOils);
            AssertNoExceptions();
        }

        [Theory]
        [InlineData("SwapWeapon", "Axe", "Sword")]
        [InlineData("EquipSlot1", "Axe", "Sword")]
        [InlineData("EquipSlot2", "Axe", null)]
        [InlineData("EquipUnarmed", "Axe", null)]
        [InlineData("Scroll", "Axe", "Sword")]
        public void TheSwapInputsSelectTheWeaponSlots(string input, string before, string after)
        {
            Begin(PlayerRig.Sword("Sword", 10));
            // A second weapon is built from the sword template under the name Axe and picked up;
            // after 20 frames the axe is the equipped weapon.
            WeaponPickUp axe = Object.Instantiate(PlayerRig.Sword("Axe", 12));
            axe.SetUp();
            PlayerWeaponController.PickUpWeapon(axe.transform);
            Host.StepUntil(() => false, 20);
            Assert.Equal(before, Equipped);

            if (input == "Scroll")
            {
                // A wheel value of 120 is held for one frame and then cleared.
                Mouse.current.scroll.SetValue(new Vector2(0f, 120f));
                Engine.Step();
                Mouse.current.scroll.SetValue(Vector2.zero);
                Engine.Step();
            }
            else
            {
                Tap(input);
            }

            // SwapWeapon, EquipSlot1 and the wheel bring back the sword, while EquipSlot2 and
            // EquipUnarmed leave no weapon equipped.
            Assert.True(PlayerActionController.InAction<PlayerActionSwap>());
            Assert.Equal(after, Equipped);
            AssertNoExceptions();
        }

        private static string Equipped
        {
            get
            {
                WeaponContainer container = PlayerWeaponController.EquippedWeaponContainer;
                return container.Equipped ? container.WeaponPickUp.BaseName : null;
            }
        }
    }
}
