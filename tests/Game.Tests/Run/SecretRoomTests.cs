/*
 * Sends a player in dungeon level A1 into a secret portal's room, then back out through a second
 * portal built inside that room.
 */
using UnityEngine;
using Xunit;

namespace Tests.Run
{
    public class SecretRoomTests : GameTest
    {
        [Fact]
        public void TheSecretPortalTakesThePlayerToItsRoomAndTheRoomsPortalBringsThemBack()
        {
            var player = RunRig.InDungeonA1();
            var portal = RunRig.SecretPortal(new Vector3(30f, 0f, 0f));
            var main = GameObject.Find("Main");
            Engine.Step();

            portal.OnTriggerEnter(player.GetComponent<Collider>());
            Engine.Run(2);

            Assert.NotNull(SecretRoom.Instance);
            Assert.False(main.activeSelf);
            // Matches the secret tile's player spawn offset of (0, 0, 3), raised 100 units.
            Assert.Equal(new Vector3(0f, 100f, 3f), player.transform.position);
            Assert.False(portal.TriggerCollider.enabled);

            // Placed 3 units past the arrival point, inside the room.
            var exit = RunRig.SecretPortal(new Vector3(0f, 100f, 6f));
            exit.OnTriggerEnter(player.GetComponent<Collider>());
            Engine.Run(2);

            Assert.Null(SecretRoom.Instance);
            Assert.True(main.activeSelf);
            // The player returns to the entry portal's position, (30, 0, 0), not to the exit
            // portal's.
            Assert.Equal(new Vector3(30f, 0f, 0f), player.transform.position);
            AssertNoExceptions();
        }
    }
}
