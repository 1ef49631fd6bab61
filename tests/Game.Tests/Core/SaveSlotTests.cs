/*
 * Round-trips persistent game data through the data folder. GameRig.Global loads from the folder,
 * Global.SaveGameData writes to it, and Restart starts the host again on the same folder before
 * loading, so only what reached disk survives. The tests cover essence and progress values,
 * clearing, an unreadable save file, and session progress stored in slot 1.
 */
using System.IO;
using UnityEngine;
using Xunit;

namespace Tests.Core
{
    public class SaveSlotTests : GameTest
    {
        /// <summary>
        /// The host restarts on the same DataFolder and Global is rebuilt, so state held only in
        /// memory is lost.
        /// </summary>
        private void Restart()
        {
            Host.Begin(DataFolder);
            GameRig.Global();
        }

        [Fact]
        public void ProgressDataSurvivesASaveAndAFreshStart()
        {
            GameRig.Global();
            Global.ActiveStoredEssence = 120;
            // The stored best time must come back through GetBestOverallCompletionTime.
            Global.ActiveProgressData.BestCompletionTime = 900;
            Global.ActiveProgressData.Deaths += 1;
            Global.SaveGameData();

            Restart();

            Assert.Equal(120, Global.ActiveStoredEssence);
            Assert.Equal(900, Global.GetBestOverallCompletionTime());
            Assert.Equal(1, Global.ActiveProgressData.Deaths);
            AssertNoExceptions();
        }

        [Fact]
        public void ClearGameDataWritesAnEmptySave()
        {
            GameRig.Global();
            Global.ActiveStoredEssence = 120;
            Global.SaveGameData();

            Global.ClearGameData();
            Restart();

            Assert.Equal(0, Global.ActiveStoredEssence);
            Assert.False(Global.SessionProgressData.IsValid);
        }

        [Fact]
        public void AnUnreadableSaveFileStartsANewSave()
        {
            GameRig.Global();
            Global.SaveGameData();
            // Every .sav file is overwritten with text that cannot be read as a save. The restart
            // must log that it creates a new save and start with 0 essence.
            foreach (string file in Directory.GetFiles(DataFolder, "*.sav"))
            {
                File.WriteAllText(file, "not a save");
            }

            Restart();

            Assert.Equal(0, Global.ActiveStoredEssence);
            Assert.Contains(Debug.Lines, line => line.Contains("Creating new save file"));
        }

        [Fact]
        public void ASessionSavedInAnotherSlotComesBackAfterAFreshStartAndClearingEmptiesIt()
        {
            GameRig.Global();
            // Slot 1 is chosen before the session, UI, quest controller and player are built.
            // After three frames, AreasCompleted is set to 2, the value checked after the restart.
            Global.SetSession(1);
            GameUIRig.Session();
            GameUIRig.Build();
            Host.Build("QuestController", go => go.AddComponent<Quests.QuestController>());
            PlayerRig.Build();
            Engine.Run(3);
            GameSession.AreasCompleted = 2;

            Global.SaveSessionProgress();
            Restart();
            // The slot is set again after every restart, since SessionProgressData is read for the
            // current slot.
            Global.SetSession(1);

            Assert.True(Global.SessionProgressData.IsValid);
            Assert.Equal(2, Global.SessionProgressData.AreasCompleted);
            Assert.Equal(PlayerClassData.PlayerClassType.Struggler, Global.SessionProgressData.ClassType);
            // Slot 0 must stay invalid, so the save went only to slot 1.
            Assert.False(Global.AllSessionProgressData[0].IsValid);

            Global.ClearSessionProgress();
            Restart();
            Global.SetSession(1);

            Assert.False(Global.SessionProgressData.IsValid);
            AssertNoExceptions();
        }
    }
}
