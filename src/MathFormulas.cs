/*
 * Static formulas for randomness, difficulty scaling, shop costs, stat conversions and experience
 * totals. Most scale with GetAreaRoundSum, which is areas completed plus four per finished round,
 * or with GameSession.CurrentOverallLevel, through one of three step multipliers that each return
 * 1 below a count of 1. Several of them read global game state on every call.
 */
using System.Linq;
using ChallengeOrbs;
using UnityEngine;
using Random = UnityEngine.Random;

public static class MathFormulas {
    /// <summary>
    /// Draws a new value on each read. Unity's float Range includes both ends.
    /// </summary>
    public static float ZeroToOne => Random.Range(0f, 1f);

    private const float WeaponSpeedMinimum = 0f;
    private const float WeaponSpeedMaximum = 1f;

    /// <summary>
    /// Public and mutable, so changing it shifts every sin-level stat bonus.
    /// </summary>
    public static float SinLevelStatMultiplier = 0.02f;

    private const float DrMax = 0.75f;

    public const float HardModeExpMultiplier = 1.5f;

    public const int SpeedPercentCap = 50;

    public static int GetOverallItemLevel() {
        return GameSession.CurrentOverallLevel + PlayerLogic.Player.GetChallengeOrbItemLevelTotalBonus();
    }

    /// <summary>
    /// Scales bonus by a random factor between 0.67 and 1.5, then floors it. Example: a bonus of 10
    /// gives 6 to 15. With clamp set, results below 1 become 1.
    /// </summary>
    public static int Variance(float bonus, bool clamp = false) {
        var final = Mathf.FloorToInt(Random.Range(bonus * 0.67f, bonus * 1.5f));
        if (clamp && final < 1) {
            final = 1;
        }

        return final;
    }

    /// <summary>
    /// Example: round 3 with 2 areas completed gives 2 + (2 * 4) = 10.
    /// </summary>
    public static int GetAreaRoundSum() {
        var round = Global.SessionProgressData.CurrentRound - 1;
        return GameSession.AreasCompleted + (round * 4);
    }

    public static int GetDropChestCost() {
        return Mathf.FloorToInt(50 * StandardDifficultyScaleMultiplier(GameSession.CurrentOverallLevel));
    }

    public static int GetCraftingCost(float multiplier) {
        // Example: an area-round sum of 10 gives 1 + 10 * 0.5 = 6, so the cost is 9000 times
        // multiplier, floored.
        return Mathf.FloorToInt(1500 * HalfStepDifficultyScaleMultiplier(GetAreaRoundSum()) * multiplier);
    }

    public static int GetPerkRerollCost() {
        // Example: a sum of 10 doubles to 20, so the reroll costs 20000.
        return Mathf.FloorToInt(1000 * DoubleDifficultyScaleMultiplier(GetAreaRoundSum()));
    }

    public static int GetPerkVendorCost() {
        return Mathf.FloorToInt(8000 * HalfStepDifficultyScaleMultiplier(GetAreaRoundSum()));
    }

    public static int GetStatUpgradeCost() {
        return Mathf.FloorToInt(10000 * HalfStepDifficultyScaleMultiplier(GetAreaRoundSum()));
    }

    public static int GetPurgingStoneCost() {
        return Mathf.FloorToInt(6000 * DoubleDifficultyScaleMultiplier(GetAreaRoundSum()));
    }

    public static int GetHealthPotionCost() {
        return Mathf.FloorToInt(750 * DoubleDifficultyScaleMultiplier(GetAreaRoundSum()));
    }

    public static int GetWizardOilCost() {
        return Mathf.FloorToInt(750 * DoubleDifficultyScaleMultiplier(GetAreaRoundSum()));
    }

    public static float StandardLevelMultiplier(int level) {
        return 1f + level * 0.10f;
    }

    public static float HalfLevelMultiplier(int level) {
        return 1f + level * 0.05f;
    }

    /// <summary>
    /// Steps 0, 1, 2, 3 map to 1, 2, 4, 6.
    /// </summary>
    private static float DoubleDifficultyScaleMultiplier(int levelsCompleted) {
        return levelsCompleted < 1 ? 1 : levelsCompleted * 2;
    }

    public static float HalfStepDifficultyScaleMultiplier(int levelsCompleted) {
        // Steps 0, 1, 2 map to 1, 1.5, 2.
        return levelsCompleted < 1 ? 1f : 1f + (levelsCompleted * 0.5f);
    }

    public static float StandardDifficultyScaleMultiplier(int levelsCompleted) {
        // Steps 0, 1, 2 map to 1, 2, 3. Negative counts also give 1.
        return levelsCompleted < 1 ? 1 : levelsCompleted + 1;
    }

    /// <summary>
    /// A product of factors: area-round scaling; 0.8 in the first area of the first round; 1.5 in
    /// hard mode; the DurableEnemies orb percent; and, for Enigma, a random 0.5 to 2 factor drawn
    /// anew on every read.
    /// </summary>
    public static float EnemyHealthMultiplier {
        get {
            var areaClearRoundMod = StandardDifficultyScaleMultiplier(GetAreaRoundSum());

            var difficultyMod = 1.0f;
            if (GameSession.AreasCompleted < 1 && Global.SessionProgressData.CurrentRound < 2) {
                difficultyMod = 0.8f;
            }

            var hardModeMod = Global.HardMode ? HardModeExpMultiplier : 1.0f;

            var durableEnemiesModifier = 1.0f;
            if (GameSession.Exists && PlayerLogic.Player.HasChallengeOrb(ChallengeOrbData.ChallengeType.DurableEnemies)) {
                durableEnemiesModifier = AdditivePercentMultiplier(PlayerLogic.Player.GetChallengeOrbData(ChallengeOrbData.ChallengeType.DurableEnemies).Value);
            }

            var enigmaMod = Global.PlayerClass.MyType == PlayerClassData.PlayerClassType.Enigma ? Random.Range(0.5f, 2.0f) : 1.0f; 

            return areaClearRoundMod * difficultyMod * hardModeMod * durableEnemiesModifier * enigmaMod;
        }
    }

    public static float EnemyDamageMultiplier {
        get { return StandardDifficultyScaleMultiplier(GetAreaRoundSum()) * (Global.HardMode ? HardModeExpMultiplier : 1f); }
    }

    /// <summary>
    /// This and MazeSizeMultiplier count only areas completed, not rounds.
    /// </summary>
    public static float EnemySpawnMultiplier {
        get {
            return HalfStepDifficultyScaleMultiplier(GameSession.AreasCompleted);
        }
    }

    public static float MazeSizeMultiplier {
        get { return HalfStepDifficultyScaleMultiplier(GameSession.AreasCompleted); }
    }
    
    /// <summary>
    /// One point per 2000 essence, floored. Example: 5000 essence gives 2. Every other class gets
    /// 0.
    /// </summary>
    public static int HoarderStatAddedAmount {
        get {
            if (Global.PlayerClass.MyType != PlayerClassData.PlayerClassType.Hoarder) {
                return 0;
            }

            return Mathf.FloorToInt(0.0005f * PlayerLogic.PlayerInventory.Essence);
        }
    }
        

    /// <summary>
    /// Remap clamps weaponSpeed to 0 to 1 and maps it to 0.25 to 1.25. Example: speed 1 with
    /// multiplier 1 gives (2 - 1.25) * 0.75 = 0.5625, and speed 0 gives 1.3125.
    /// </summary>
    public static float GetStunAnimatorSpeed(float weaponSpeed, float multiplier) {
        return Mathf.Clamp((2 - (Remap(weaponSpeed, WeaponSpeedMinimum, WeaponSpeedMaximum, 0.25f, 1.25f) * multiplier)), 0.1f, 2f) * DrMax;
    }

    public static float GetLightStunFrameMultiplier(float weaponSpeed) {
        return 1f + Remap(weaponSpeed, WeaponSpeedMinimum, WeaponSpeedMaximum, 0f, 1.0f);
    }

    /// <summary>
    /// Equals 0.5 divided by weaponSpeed, so 0.5 gives 1 and 1 gives 0.5. Float division by zero
    /// yields infinity rather than an exception.
    /// </summary>
    public static float GetDurationConvertedWeaponSpeed(float weaponSpeed) {
        return 1f / (weaponSpeed / 0.5f);
    }

    /// <summary>
    /// With DrMax at 0.75 this is 75.
    /// </summary>
    public static int MaxDamageReductionDisplay => Mathf.FloorToInt(DrMax * 100f);

    public static float GetSinLevelStatMultiplier() {
        return Global.SessionProgressData.SinfulOfferings * SinLevelStatMultiplier;
    }

    public static int GetSinLevelAddStatBonus() {
        return Mathf.CeilToInt(Global.SessionProgressData.SinfulOfferings * 0.5f);
    }

    /// <summary>
    /// Example: 4 offerings give a multiplier of 0.08 and an added 2, so stat 50 yields ceil(4 + 2)
    /// = 6.
    /// </summary>
    public static int GetSinLevelBaseStatBonus(int stat) {
        return Mathf.CeilToInt((stat * GetSinLevelStatMultiplier()) + GetSinLevelAddStatBonus());
    }

    /// <summary>
    /// Returns a damage-taken multiplier that Remap's clamping keeps between 0.25 and 1. Defense is
    /// scaled against (40 + 10 per level) * 1.5, applied in every mode; for example, level 0 gives
    /// a range of 60, and defense 60 or more is at the cap.
    /// </summary>
    public static float GetDamageReduction(int defense) {
        var gameLevel = GameSession.CurrentOverallLevel;
        var range = 40f + 10 * gameLevel;
        range *= HardModeExpMultiplier;
        var convertedVal = Mathf.Clamp(defense / range, 0f, 1f);

        convertedVal = LerpFunctions.Sinerp(convertedVal);
        convertedVal = Remap(convertedVal, 0f, 1f, 0f, DrMax);

        return 1f - convertedVal;
    }

    /// <summary>
    /// The speed-to-round ratio is clamped to -1 to 1, eased, times 50, floored and clamped to -25
    /// to 50. Round 2 divides by 600. A speed of exactly 1 returns 1.
    /// </summary>
    public static int GetSpeedTotalConverted(int speed) {
        const int speedConversion = 300;
        var realLevelValue = speedConversion * Global.SessionProgressData.CurrentRound;
        
        var convertedVal = Mathf.Clamp(
            Mathf.FloorToInt(
                LerpFunctions.Sinerp(
                    Mathf.Clamp(
                        speed / (float) realLevelValue, -1, 1)) * 50), -25, SpeedPercentCap);

        return speed == 1 ? 1 : convertedVal;
    }

    /// <summary>
    /// Crit starts at 5 and adds the eased luck-to-round ratio times 100, floored. A luck of
    /// exactly 1 returns the base 5.
    /// </summary>
    public static int GetLuckTotalConvertedToCrit(int luck) {
        const int luckConversion = 300;
        var realLevelValue = luckConversion * Global.SessionProgressData.CurrentRound;
        var convertedVal = Mathf.Clamp(luck / (float) realLevelValue, 0, 1f);
        convertedVal = LerpFunctions.Sinerp(convertedVal);

        return luck == 1 ? 5 : 5 + Mathf.FloorToInt(convertedVal * 100);
    }
    
    /// <summary>
    /// Example: 25 gives 1.25.
    /// </summary>
    public static float AdditivePercentMultiplier(int percentVal) {
        return 1f + (percentVal * 0.01f);
    }

    /// <summary>
    /// Example: 25 gives 0.75. The clamp makes 150 give 0 and -10 give 1.
    /// </summary>
    public static float SubtractivePercentMultiplier(int percentVal) {
        return Mathf.Clamp(1f - (percentVal * 0.01f), 0f, 1f);
    }

    /// <summary>
    /// Example: 25 gives 1 / 1.25 = 0.8.
    /// </summary>
    public static float InverseAdditivePercentMultiplier(int percentVal) {
        return 1f / ((percentVal * 0.01f) + 1f);
    }

    public static float GetSpellDanceSpeedMultiplier() {
        // Returns the perk's PercentValue as the multiplier itself, and only while a spell weapon
        // is in use with the perk owned.
        return PlayerLogic.PlayerWeaponController.UsingSpellWeapon &&
               PlayerLogic.Player.HasPermanentPerkType(PerkDataPermanent.PermanentPerkType.SpellDance)
            ? Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.SpellDance).PercentValue
            : 1f;
    }

    public static float GetItemRollWithRarityBonus() {
        // Integer Range arguments produce a whole number from 0 to 99. The challenge buff and a
        // luck bonus then scale it; for example, LuckRarityBonus 20 multiplies the roll by 1.2.
        float luckRoll = Random.Range(0, 100);
        var challengeBoost =
            (PlayerLogic.Player.GetChallengeBuffPercent(ChallengeBuffData.ChallengeBuff.ItemRarityBoost));
        var luckRarityBonus = AdditivePercentMultiplier(PlayerLogic.Player.PlayerStats.LuckRarityBonus);
        return luckRoll * challengeBoost * luckRarityBonus;
    }

    public static float Remap(float from, float fromMin, float fromMax, float toMin, float toMax) {
        // InverseLerp clamps, so inputs outside fromMin to fromMax give toMin or toMax. Equal
        // fromMin and fromMax give toMin.
        var fromAbs = Mathf.InverseLerp(fromMin, fromMax, from);
        return Mathf.Lerp(toMin, toMax, fromAbs);
    }

    /// <summary>
    /// Sums an arithmetic series. Example: level 3, start 100, add 50 gives 100 + 150 + 200 = 450.
    /// Negative levels skip the loop and give 0.
    /// </summary>
    public static int GetLevelExperience(int level, int startValue, int addValue) {
        if (level == 0) {
            return 0;
        }

        int sum = 0;
        int expCost = startValue;
        for (int levelInstance = 0; levelInstance < level; levelInstance++) {
            sum += expCost;
            expCost = expCost + addValue;
        }

        return sum;
    }
}
