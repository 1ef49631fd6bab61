using EnemyLogic;
using KinematicCharacterController;
using UnityEngine;
using Xunit;

namespace Tests.Run
{
    public class LevelRoomTests : GameTest
    {
        [Fact]
        public void GenerationGivesTheRoomsTheirLevelsParTimeAndEnemiesAndTheirPlatesOpenTheExit()
        {
            var player = RunRig.InDungeonA1(RunRig.Run(), RunRig.RoomLevel(true));
            var tiles = Object.FindObjectOfType<DunGen.Dungeon>().MainPathTiles;
            RoomEventHandler Room(int i) => tiles[i].GetComponent<RoomEventHandler>();

            // The tiles after the transition belong to the second level.
            Assert.Same(RunRig.Key("DungeonA1"), Room(0).MyLevelProgressKey);
            Assert.Same(RunRig.Key("DungeonA2"), Room(1).MyLevelProgressKey);
            Assert.Same(RunRig.Key("DungeonA2"), Room(2).MyLevelProgressKey);
            Assert.Equal(10, LevelTransitionController.LevelParTime);
            Assert.Equal(3, LevelTransitionController.LevelEnemies);
            Assert.Equal(3, Room(0).EnemySpawner.AliveEnemies.Count);
            Assert.Equal(9, Object.FindObjectsOfType<EnemyBehaviour>().Length);
            Assert.Same(tiles[0], PlayerLogic.Player.GetPlayerTile());

            Door exit = tiles[0].Exit.GetComponentInChildren<Door>();
            Assert.False(exit.IsOpen);
            Random.InitState(3);
            player.GetComponent<KinematicCharacterMotor>().SetPosition(Room(0).FloorPlates[0].transform.position);
            Engine.Step();
            Assert.True(exit.IsOpen);
            AssertNoExceptions();
        }
    }
}
