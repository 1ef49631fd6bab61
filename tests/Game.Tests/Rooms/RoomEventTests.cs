/*
 * Tests room events: a floor plate starting an arena, an enemy entering and leaving a room, and
 * how many plates a room sets out. MovePlayer and KillAll are shared with ArenaTests. MovePlayer
 * moves the player through the KinematicCharacterMotor and plays one frame so triggers can react.
 * KillAll calls Die on each enemy that is not yet dead.
 */
using System;
using System.Linq;
using EnemyLogic;
using KinematicCharacterController;
using UnityEngine;
using Xunit;

namespace Tests.Rooms
{
    public class RoomEventTests : GameTest
    {
        internal static void MovePlayer(PlayerLogic.Player player, Vector3 position)
        {
            // The position is set through the motor, since the motor drives the character's
            // transform and a direct transform write would be overwritten.
            player.GetComponent<KinematicCharacterMotor>().SetPosition(position);
            Engine.Step();
        }

        internal static void KillAll()
        {
            foreach (EnemyBehaviour enemy in UnityEngine.Object.FindObjectsOfType<EnemyBehaviour>())
            {
                // Skipping dead enemies keeps Die from running twice on the same one.
                if (!enemy.IsDead)
                {
                    enemy.Die();
                }
            }
        }

        [Fact]
        public void APressedFloorPlateStartsAnArenaThatShutsTheDoorsUntilItsEnemiesDie()
        {
            PlayerLogic.Player player = RoomsRig.World();
            // Four plate modules are offered, and the room is expected to need one press.
            RoomEventHandler room = RoomsRig.Room(4, RoomsRig.EnemyPrefab());
            Engine.Step();
            Door door = RoomsRig.EntranceDoor(room);
            room.OpenAllDoors(true);
            Assert.Equal(1, room.FloorPlatesToPress);
            FloorPlate plate = Assert.Single(room.FloorPlates);
            Assert.True(room.HasReservedFloorPlate);

            // Seeding Unity's random generator makes the arena's spawn rolls, and so the count of
            // three enemies, repeatable.
            UnityEngine.Random.InitState(1);
            MovePlayer(player, plate.transform.position);

            Assert.True(plate.Triggered);
            Assert.True(GameSession.ArenaInProgress);
            Assert.False(door.IsOpen);
            // Up to 300 frames for three enemies to exist.
            Assert.True(Host.StepUntil(() => UnityEngine.Object.FindObjectsOfType<EnemyBehaviour>().Length == 3, 300));
            KillAll();
            // The arena may end a few frames after the kills, so the test waits up to 60.
            Assert.True(Host.StepUntil(() => !GameSession.ArenaInProgress, 60));
            Assert.True(door.IsOpen);
            AssertNoExceptions();
        }

        [Fact]
        public void AnEnemyEnteringAndLeavingARoomReachesTheEnemyObserver()
        {
            RoomsRig.World();
            // World does not build an EnemyObserver, so this test adds one.
            Host.Build("EnemyObserver", go => go.AddComponent<EnemyObserver>());
            RoomEventHandler room = RoomsRig.Room(0, null, false);
            // Starts 10 along z, beyond the room's 4 by 4 trigger volume.
            EnemyBehaviour enemy = EnemyRig.Build(new Vector3(0f, 0f, 10f));
            Engine.Step();
            Assert.Null(EnemyObserver.GetEnemyTile(enemy));

            enemy.transform.position = room.transform.position;
            Engine.Step();
            // At the room's centre the enemy is inside the trigger, and the observer maps it to
            // the room's tile.
            Assert.Equal(room.MyTile, EnemyObserver.GetEnemyTile(enemy));

            enemy.transform.position = new Vector3(0f, 0f, 10f);
            Engine.Step();
            Assert.Null(EnemyObserver.GetEnemyTile(enemy));
            AssertNoExceptions();
        }

        /// <summary>
        /// The room spawns one plate more than need pressing (the reserved quest plate), up to
        /// a quarter of the plates it offers, at least one and at most areas completed + 1.
        /// </summary>
        [Theory]
        [InlineData(4, 0, 1)]
        [InlineData(12, 0, 1)]
        [InlineData(12, 2, 3)]
        [InlineData(2, 2, 1)]
        public void TheRoomSetsOutPlatesByTheModulesAndAreasCompleted(int offered, int areasCompleted, int toPress)
        {
            // For example, with 12 plates and 2 areas completed, a quarter is 3 and the cap is 2 +
            // 1 = 3, so 3 plates. With 0 areas the cap is 1. With 2 plates a quarter rounds to 0
            // and is raised to the minimum of 1.
            RoomsRig.World();
            GameSession.AreasCompleted = areasCompleted;

            RoomEventHandler room = RoomsRig.Room(offered, null);

            Assert.Equal(toPress, room.FloorPlatesToPress);
            // Only the plates that must be pressed are active. The rest stay hidden as PlateModule
            // built them.
            Assert.Equal(toPress, room.FloorPlates.Count(p => p.gameObject.activeInHierarchy));
            Assert.True(room.HasReservedFloorPlate);
            AssertNoExceptions();
        }
    }
}
