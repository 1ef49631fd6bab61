/*
 * Checks the meta-progress level that total experience yields, the class and palette unlocks tied
 * to that level, and a save and reload of that experience. The level table pins the thresholds: 1
 * experience gives level 1, 100 gives level 2, 255 gives level 3, and int.MaxValue stops at
 * MaxLevel.
 */
using UnityEngine;
using Xunit;

namespace Tests.Perks
{
    /// <summary>
    /// Meta progress: the level from the saved experience, and what that level unlocks.
    /// </summary>
    public class MetaProgressTests : GameTest
    {
        [Fact]
        public void ExperienceSavedRaisesTheLevelAndUnlocksClassAndPaletteAfterReload()
        {
            GameRig.Global();
            var mage = ScriptableObject.CreateInstance<PlayerClassData>();
            mage.MyType = PlayerClassData.PlayerClassType.Mage;
            mage.LevelUnlocked = 3;
            var palette = ScriptableObject.CreateInstance<ColorPaletteData>();
            // Set through Host by field name rather than by a property.
            Host.Set(palette, "LevelUnlocked", 3);
            Assert.False(mage.IsUnlocked);
            Assert.False(palette.IsUnlocked);

            // The test expects this amount to read as level 3, the level both unlocks ask for.
            Global.MetaProgressData.TotalExperience = MetaProgressData.GetLevelExperience(2);
            Global.MetaProgressData.HelenaQuestData.MyTotalExperience = 60;
            // The unlocks are read only after the save and load round trip.
            Global.SaveGameData();
            Global.LoadGameData();

            Assert.Equal(3, Global.MetaProgressData.GetLevel());
            Assert.True(mage.IsUnlocked);
            Assert.True(palette.IsUnlocked);
            // The quest giver's level curve is set again on load (60, then +80).
            Assert.Equal(2, Global.MetaProgressData.HelenaQuestData.GetLevel());
            AssertNoExceptions();
        }

        [Theory]
        [InlineData(0, 0)]
        [InlineData(1, 1)]
        [InlineData(99, 1)]
        [InlineData(100, 2)]
        [InlineData(254, 2)]
        [InlineData(255, 3)]
        [InlineData(int.MaxValue, MetaProgressData.MaxLevel)]
        public void LevelCountsTheThresholdsReached(int experience, int level)
        {
            var metaProgressData = new MetaProgressData { TotalExperience = experience };

            Assert.Equal(level, metaProgressData.GetLevel());
        }

        [Theory]
        [InlineData(PlayerClassData.PlayerClassType.Stalker, false)]
        [InlineData(PlayerClassData.PlayerClassType.Hoarder, false)]
        [InlineData(PlayerClassData.PlayerClassType.Enigma, false)]
        [InlineData(PlayerClassData.PlayerClassType.Monk, true)]
        public void SpecialClassesNeedMoreThanTheLevel(PlayerClassData.PlayerClassType type, bool unlocked)
        {
            GameRig.Global();
            var playerClass = ScriptableObject.CreateInstance<PlayerClassData>();
            playerClass.MyType = type;
            // Level 40 is set for every row, so a class still locked here needs something besides
            // the level.
            Global.MetaProgressData.TotalExperience = MetaProgressData.GetLevelExperience(40);

            Assert.Equal(unlocked, playerClass.IsUnlocked);
        }
    }
}
