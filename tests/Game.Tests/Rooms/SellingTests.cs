/*
 * Checks that pressing the Use2 action while aiming at a dropped piece of equipment sells it. The
 * boots object is destroyed, and the player's essence then rises by the item's sell value, scaled
 * by difficulty and round.
 */
using PlayerLogic;
using UnityEngine;
using Xunit;

namespace Tests.Rooms
{
    public class SellingTests : GameTest
    {
        [Fact]
        public void Use2OnAnItemSellsItForEssence()
        {
            PlayerLogic.Player player = RoomsRig.World();
            RoomsRig.Loot(new[] { RoomsRig.EquipmentPrefab("Boots", Equipment.EquipmentType.Boots) }, new GameObject[0]);
            Transform drop = LootController.SpawnLoot(player.transform, new LootSpawnOptions
            {
                EquipmentSpawnWeight = 1f, UseTransformPosition = true, UseTransformForward = true,
            });
            // Puts the drop 0.1 up and 0.2 ahead of the player, where the asserted CanSell shows
            // the player's raycast reaches it.
            drop.position = player.transform.position + new Vector3(0f, 0.1f, 0.2f);
            Engine.Step();
            var boots = drop.GetComponent<Equipment>();
            // Expected essence is the base sell value times the difficulty multiplier for
            // completed areas, floored before it is multiplied by the current round; for example
            // 7.6 floors to 7, and round 2 makes 14.
            int value = Mathf.FloorToInt(ItemSeller.GetSellValue(boots.ItemStats) * MathFormulas.StandardDifficultyScaleMultiplier(GameSession.AreasCompleted))
                        * Global.SessionProgressData.CurrentRound;
            int before = PlayerInventory.Essence;
            Assert.True(PlayerRaycast.CanSell);

            PlayerRig.Action("Player/Use2").Press();
            Engine.Step();
            PlayerRig.Action("Player/Use2").Release();

            Assert.True(boots == null);
            // The boots are gone at once, but essence may arrive over later frames, so the test
            // steps up to 120 frames for it.
            Assert.True(Host.StepUntil(() => PlayerInventory.Essence == before + value, 120));
            AssertNoExceptions();
        }
    }
}
