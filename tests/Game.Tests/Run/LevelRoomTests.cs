/*
 * Tests dungeons generated from RunRig's room tiles. These cover which level key each room gets
 * around a level transition, par time and enemy counts, floor plates opening the start room's
 * exit, level completion on entering the last main tile, and a later area whose flow repeats a
 * line tile. MoveTo sets the player's kinematic motor position and steps once, so tile checks and
 * triggers see the new place.
 */
using EnemyLogic;
using KinematicCharacterController;
using UnityEngine;
using Xunit;

namespace Tests.Run
{
    public class LevelRoomTests : GameTest
    {
        private static void MoveTo(PlayerLogic.Player player, Vector3 position)
        {
            player.GetComponent<KinematicCharacterMotor>().SetPosition(position);
            Engine.Step();
        }

        [Fact]
        public void GenerationGivesTheRoomsTheirLevelsParTimeAndEnemiesAndTheirPlatesOpenTheExit()
        {
            var player = RunRig.InDungeonA1(RunRig.Run(), RunRig.RoomLevel(true));
            var dungeon = Object.FindObjectOfType<DunGen.Dungeon>();
            var tiles = dungeon.MainPathTiles;
            RoomEventHandler Room(DunGen.Tile tile) => tile.GetComponent<RoomEventHandler>();
            RoomEventHandler branch = Room(dungeon.BranchPathTiles[0]);

            // The tiles after the transition belong to the second level; the branch to its main tile's.
            Assert.Same(RunRig.Key("DungeonA1"), Room(tiles[0]).MyLevelProgressKey);
            Assert.Same(RunRig.Key("DungeonA2"), Room(tiles[1]).MyLevelProgressKey);
            Assert.Same(RunRig.Key("DungeonA2"), Room(tiles[2]).MyLevelProgressKey);
            Assert.Same(RunRig.Key("DungeonA1"), branch.MyLevelProgressKey);
            Assert.True(branch.BranchRoom);
            // The par time of 20 and the 6 enemies are level A1's totals. The start room alone
            // holds 3 living enemies, and 12 exist across the whole dungeon.
            Assert.Equal(20, LevelTransitionController.LevelParTime);
            Assert.Equal(6, LevelTransitionController.LevelEnemies);
            Assert.Equal(3, Room(tiles[0]).EnemySpawner.AliveEnemies.Count);
            Assert.Equal(12, Object.FindObjectsOfType<EnemyBehaviour>().Length);
            Assert.Same(tiles[0], PlayerLogic.Player.GetPlayerTile());

            // The start room's exit opens once the plates of the room and of its branch are pressed
            // (a seed whose rolls start no arena).
            Door exit = tiles[0].Exit.GetComponentInChildren<Door>();
            // The seed is set right before the first plate is pressed, so the rolls those presses
            // make come from it.
            Random.InitState(1);
            MoveTo(player, Room(tiles[0]).FloorPlates[0].transform.position);
            // One plate alone leaves the exit shut; the branch's plate must be pressed too.
            Assert.False(exit.IsOpen);
            MoveTo(player, branch.FloorPlates[0].transform.position);
            Assert.True(exit.IsOpen);
            AssertNoExceptions();
        }

        [Fact]
        public void OnlyEnteringTheLastMainTileCompletesTheAreasLastLevel()
        {
            var player = RunRig.InDungeonA1(RunRig.Run(), RunRig.RoomLevel(false));
            var tiles = Object.FindObjectOfType<DunGen.Dungeon>().MainPathTiles;

            // Entering the middle main tile, which already belongs to DungeonA2, must not complete
            // DungeonA2.
            MoveTo(player, tiles[1].Bounds.center);
            Assert.False(LevelProgressData.CompletedLevel(RunRig.Key("DungeonA2")));
            MoveTo(player, tiles[2].Bounds.center);

            Assert.Same(tiles[2], PlayerLogic.Player.GetPlayerTile());
            Assert.True(LevelProgressData.CompletedLevel(RunRig.Key("DungeonA2")));
            AssertNoExceptions();
        }

        [Fact]
        public void ALaterAreasLongerLevelHasOneTransitionPerLevelAndItsCrossingCountsTheLevel()
        {
            // With one area completed, the run enters area B, so its keys are DungeonB1 and
            // DungeonB2.
            var player = RunRig.Run(save => save.AreasCompleted = 1);
            RunRig.Graveyard(player, go =>
            {
                RunRig.LevelContent(go);
                // The flow's line segment: a plain tile before the transition, which the length repeats.
                var flow = go.GetComponentInChildren<DunGen.RuntimeDungeon>(true).Generator.DungeonFlow;
                GameObject line = Host.Prefab("LineTile", null);
                flow.MainPathTiles.Insert(1, line);
                flow.LineTiles.Add(line);
            });
            Assert.True(Host.StepUntil(() => SceneLogic.LevelGeneratorLoadWrapper.ContentActive));

            RunRig.Portal("DungeonPortal").UnityEvent_GoThroughPortal();
            Assert.True(Host.StepUntil(() => GameSession.CurrentLevelProgressKey == RunRig.Key("DungeonB1"), 10));
            // The flow's length gives six main path tiles from the repeated line tile, yet
            // Assert.Single below requires exactly one LevelTransition.
            Assert.Equal(6, Object.FindObjectOfType<DunGen.Dungeon>().MainPathTiles.Count);
            // Assert.Single returns the only transition, and its trigger moves the run into
            // DungeonB2.
            Assert.Single(Object.FindObjectsOfType<LevelTransition>()).UnityEvent_NextLevelTrigger(player.GetComponent<Collider>());

            Assert.Same(RunRig.Key("DungeonB2"), GameSession.CurrentLevelProgressKey);
            Assert.Contains(RunRig.Key("DungeonB2"), GameSession.LevelsEntered);
            AssertNoExceptions();
        }
    }
}
