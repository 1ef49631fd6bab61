using Xunit;
namespace Tests.Perks
{
    public class ZzProbe
    {
        [Fact]
        public void Probe()
        {
            var a = new Tests.Run.LevelRoomTests();
            a.GenerationGivesTheRoomsTheirLevelsParTimeAndEnemiesAndTheirPlatesOpenTheExit();
            a.Dispose();
            var b = new QuestTests();
            try { b.AKillQuestInALevelOfTooFewEnemiesFailsAtOnce(); } finally { b.Dispose(); }
        }
    }
}
