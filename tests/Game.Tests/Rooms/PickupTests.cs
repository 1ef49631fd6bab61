/*
 * Checks that pickups spawned by FoodController reach the player's inventory and session counters.
 * SpawnAtFeet places a pickup just beside the player and waits up to 120 frames for every Food to
 * leave the scene, which the tests take as collection. The assertions then read PlayerInventory,
 * the CurrencyUI text and SessionProgressData.
 */
using PlayerLogic;
using UnityEngine;
using Xunit;

namespace Tests.Rooms
{
    public class PickupTests : GameTest
    {
        /// <summary>
        /// A pickup at the player's feet, in view: the raycast collects it, it flies to its
        /// counter and is eaten.
        /// </summary>
        private static void SpawnAtFeet(PlayerLogic.Player player, int value, ResourceType type)
        {
            // 0.1 up and 0.2 along world z from the player, close enough that the player need not
            // move.
            FoodController.SpawnFood(player.transform.position + new Vector3(0f, 0.1f, 0.2f), value, type);
            Assert.True(Host.StepUntil(() => Object.FindObjectOfType<Food>() == null, 120));
        }

        [Fact]
        public void CollectedEssenceReachesTheInventoryAndTheCounter()
        {
            PlayerLogic.Player player = RoomsRig.World();
            int before = PlayerInventory.Essence;

            SpawnAtFeet(player, 40, ResourceType.Essence);

            // Essence is multiplied by the current round: 40 in round 2 adds 80.
            int gained = 40 * Global.SessionProgressData.CurrentRound;
            Assert.Equal(before + gained, PlayerInventory.Essence);
            // The counter text is read only after 150 more frames, so the shown value has had time
            // to update.
            Engine.Run(150);
            Assert.Equal($"{before + gained}", Object.FindObjectOfType<UI.CurrencyUI>().transform.Find("Essence").GetComponent<TMPro.TextMeshProUGUI>().text);
            AssertNoExceptions();
        }

        [Fact]
        public void ACollectedSinfulOfferingCountsForTheSession()
        {
            PlayerLogic.Player player = RoomsRig.World();
            int before = Global.SessionProgressData.SinfulOfferings;

            // Value 0: a sinful offering is expected to add exactly one to the session count.
            SpawnAtFeet(player, 0, ResourceType.SinfulOffering);

            Assert.Equal(before + 1, Global.SessionProgressData.SinfulOfferings);
            AssertNoExceptions();
        }
    }
}
