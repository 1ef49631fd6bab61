/*
 * Tests arena triggers and spawnable picking against a built room. Trigger builds an ArenaTrigger
 * by reflection. It fills an array of the trigger's non-public nested wave type, one wave per
 * entry of killsPerWave, and parents the trigger under the room so every wave spawns through that
 * room's EnemySpawner. The arena test walks the player into the trigger and counts the living
 * enemies wave by wave with Living. It kills them through RoomEventTests.KillAll, then checks that
 * GameSession.ArenaInProgress, the trigger and the entrance door return to rest. The last test
 * calls Spawnable.GetRandomSpawnable directly with hand-built entries.
 */
using System;
using System.Linq;
using EnemyLogic;
using UnityEngine;
using Xunit;

namespace Tests.Rooms
{
    public class ArenaTests : GameTest
    {
        /// <summary>
        /// An ArenaTrigger in the room, as its prefab holds it: a trigger volume and its waves,
        /// each spawning through the room's EnemySpawner.
        /// </summary>
        private static ArenaTrigger Trigger(RoomEventHandler room, params int[] killsPerWave)
        {
            // The wave type is not public, so it is looked up by name with the NonPublic binding
            // flag.
            Type waveType = typeof(ArenaTrigger).GetNestedType("EnemySpawnWave", System.Reflection.BindingFlags.NonPublic);
            // An array of the exact nested type, not object[], so it matches the type of the
            // trigger's wave field.
            Array waves = Array.CreateInstance(waveType, killsPerWave.Length);
            for (int i = 0; i < killsPerWave.Length; i++)
            {
                object wave = Activator.CreateInstance(waveType);
                Host.Set(wave, "EnemySpawner", room.EnemySpawner);
                // Every wave spawns one enemy per spawn at half-second intervals. EnemiesToKill is
                // the number of kills that wave asks for.
                Host.Set(wave, "SpawnInterval", 0.5f);
                Host.Set(wave, "EnemiesPerSpawn", 1);
                Host.Set(wave, "EnemiesToKill", killsPerWave[i]);
                waves.SetValue(wave, i);
            }
            return Host.Build("ArenaTrigger", go =>
            {
                // Placed 1.5 along z from the room's centre, inside the room's 4 by 4 trigger
                // volume, which reaches 2 either side.
                go.transform.localPosition = new Vector3(0f, 0f, 1.5f);
                var box = go.AddComponent<BoxCollider>();
                box.isTrigger = true;
                Host.Add<ArenaTrigger>(go, ("fixedSpawn", true), ("enemySpawnWaves", waves));
            }, room.transform).GetComponent<ArenaTrigger>();
        }

        /// <summary>
        /// Only enemies that are not dead are counted, so corpses left in the scene do not inflate
        /// the wave count.
        /// </summary>
        private static int Living() => UnityEngine.Object.FindObjectsOfType<EnemyBehaviour>().Count(e => !e.IsDead);

        [Fact]
        public void AnArenaTriggerRunsItsWavesAndReopensTheDoors()
        {
            PlayerLogic.Player player = RoomsRig.World();
            RoomEventHandler room = RoomsRig.Room(0, RoomsRig.EnemyPrefab(), false);
            // Two waves: the first needs one kill, the second needs two.
            ArenaTrigger trigger = Trigger(room, 1, 2);
            Door door = RoomsRig.EntranceDoor(room);
            room.OpenAllDoors(true);
            Engine.Step();
            // With the doors open and one frame played, the trigger is expected to stay disabled
            // until the player reaches it.
            Assert.False(trigger.enabled);

            RoomEventTests.MovePlayer(player, trigger.transform.position);

            Assert.True(trigger.enabled);
            Assert.True(GameSession.ArenaInProgress);
            Assert.False(door.IsOpen);
            // Up to 120 frames for the first wave's single enemy. The second wave gets 240 frames
            // to reach two living enemies.
            Assert.True(Host.StepUntil(() => Living() == 1, 120));
            RoomEventTests.KillAll();
            Assert.True(Host.StepUntil(() => Living() == 2, 240));
            Engine.Step();
            // The kill counter reads kills against the current wave's target: zero of two just
            // after the second wave appears.
            Assert.Equal("0 / 2", UnityEngine.Object.FindObjectOfType<UI.KillCountUI>().GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
            RoomEventTests.KillAll();
            Engine.Step();

            // One frame after the last kill, the arena is over, the trigger is off and the door is
            // open again.
            Assert.False(GameSession.ArenaInProgress);
            Assert.False(trigger.enabled);
            Assert.True(door.IsOpen);
            AssertNoExceptions();
        }

        [Fact]
        public void DestroyingAnUnstartedArenaTriggerLeavesARunningArenaAlone()
        {
            RoomsRig.World();
            RoomEventHandler room = RoomsRig.Room(0, RoomsRig.EnemyPrefab(), false);
            ArenaTrigger trigger = Trigger(room, 1);
            Engine.Step();
            // Another arena is marked as running before this unstarted trigger goes, so the test
            // sees whether the destroy clears that shared flag.
            GameSession.ArenaInProgress = true;

            UnityEngine.Object.Destroy(trigger.gameObject);
            // Unity's Destroy takes effect at the end of the frame, so a step is needed before
            // checking.
            Engine.Step();

            Assert.True(GameSession.ArenaInProgress);
            AssertNoExceptions();
        }
    
        /// <summary>
        /// Sets the private prefab, weight and minMax fields. The test's summary treats minMax as
        /// minimum then maximum.
        /// </summary>
        private static Spawnable Entry(string name, float weight, Vector2 minMax)
        {
            var spawnable = new Spawnable();
            Host.Set(spawnable, "prefab", Host.Prefab(name, null));
            Host.Set(spawnable, "weight", weight);
            Host.Set(spawnable, "minMax", minMax);
            return spawnable;
        }

        /// <summary>
        /// An entry under its minimum is picked first whatever its weight; one at its maximum is
        /// picked no more.
        /// </summary>
        [Fact]
        public void SpawnablesUnderTheirMinimumComeFirstAndNoneBeyondItsMaximum()
        {
            // Ghoul has weight 1, minimum 0 and maximum 1. Brute has weight 0, minimum 1 and
            // maximum 0.
            Spawnable[] entries = { Entry("Ghoul", 1f, new Vector2(0f, 1f)), Entry("Brute", 0f, new Vector2(1f, 0f)) };
            var spawned = new System.Collections.Generic.Dictionary<string, int>();

            // The same spawned dictionary goes to all three calls, so each pick sees the ones
            // before it. Brute comes first because it is under its minimum of 1 despite weight 0.
            // Ghoul is next as the weighted entry. Once Ghoul has reached its maximum of 1, Brute
            // is the expected third pick.
            string[] picks = Enumerable.Range(0, 3).Select(_ => Spawnable.GetRandomSpawnable(entries, spawned).name).ToArray();

            Assert.Equal(new[] { "Brute", "Ghoul", "Brute" }, picks);
        }
    }
}
