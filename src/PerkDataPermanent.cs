/*
 * Data asset for one permanent perk. It maps the player's current perk level to a primary and an
 * optional secondary bonus, and formats these into its description text. The level is read from
 * the player's stats. Passing an addValue previews the bonus at a higher level, and indexes past
 * the last level are clamped.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenuAttribute(menuName = "Game Data/Perk Data Permanent")]
public class PerkDataPermanent : ScriptableObject
{
    public enum PermanentPerkType
    {
        Ruin,
        Frenzy,
        Vitality,
        Vigor,
        Precision,
        Haste,
        Resilience,
        Bloodthirst,
        Alchemist,
        WeaponMastery,
        ArmorMastery,
        MentalFortitude,
        WizardsTouch,
        /// <summary>
        /// The members after Juggernaut count up from 14, so their numbers depend on this
        /// assignment.
        /// </summary>
        Juggernaut = 14,
        Savagery,
        LightFoot,
        ChainsOfIce,
        SpellDance,
        DevilsLuck,
        ComboMastery,
        Perfectionist,
        SharedMisery,
        Overpower,
        TemporalRift
    }
    
    [Serializable]
    public class PermanentPerkBonuses
    {
        public int DefaultBonus;
        public int[] LevelBonuses;
        public bool ShowFloat;
    }
    
    public Sprite Icon;
    [TextArea]
    public string Description;
    public PermanentPerkType MyPermanentPerkType;
    public PermanentPerkBonuses PrimaryBonuses;
    public PermanentPerkBonuses SecondaryBonuses;

    private const float PercentMultiplier = 0.01f;

    public int MaxLevel => PrimaryBonuses.LevelBonuses.Length;
    
    /// <summary>
    /// Description is a format string: {0} gets the primary value, and {1} the secondary one when
    /// secondary levels exist. With ShowFloat, a bonus of 15 is shown as 0.15.
    /// </summary>
    public string GetDescription(int addValue = 0)
    {
        string value = $"{(PrimaryBonuses.ShowFloat ? System.Math.Round((double)GetPercentValue(addValue), 2) : GetValue(addValue))}";
        if(SecondaryBonuses.LevelBonuses.Length > 0)
        {
            string value2 = $"{(SecondaryBonuses.ShowFloat ? System.Math.Round((double)GetSecondaryPercentValue(addValue), 2) : GetSecondaryValue(addValue))}";
            return string.Format(Description, value, value2);
        }
        return string.Format(Description, value);
    }

    /// <summary>
    /// Returns level 0 when no GameSession exists or the class UI is active, so bonuses there use
    /// the first level's values.
    /// </summary>
    static int GetPermanentPerkLevel(PermanentPerkType permanentPerkType)
    {
        return !ProtectedSingletonBehavior<GameSession>.Exists || UI.PlayerClassUI.Activated ? 0 : PlayerLogic.Player.PlayerStats.PermanentPerkLevels[permanentPerkType];
    }

    private float GetPercentValue(int addValue)
    {
        return GetValue(addValue) * PercentMultiplier;
    }

    private float GetSecondaryPercentValue(int addValue)
    {
        return GetSecondaryValue(addValue) * PercentMultiplier;
    }

    public float PercentValue => GetValue() * PercentMultiplier;
    public float SecondaryPercentValue => GetSecondaryValue() * PercentMultiplier;

    public int GetValue(int addValue = 0)
    {
        return GetBonusValue(PrimaryBonuses, addValue);
    }

    public int GetSecondaryValue(int addValue = 0)
    {
        return GetBonusValue(SecondaryBonuses, addValue);
    }

    /// <summary>
    /// The level plus addValue is clamped to the last index. Only a negative index falls back to
    /// DefaultBonus. With LevelBonuses [5, 10, 20] at level 1, addValue 1 gives 20, and addValue 2
    /// also gives 20 after clamping. An empty array clamps to -1, which gives DefaultBonus.
    /// </summary>
    private int GetBonusValue(PermanentPerkBonuses bonuses, int addValue = 0)
    {
        //For finding what the bonus is if it were to be upgraded
        int currentLevel = GetPermanentPerkLevel(MyPermanentPerkType) + addValue; 
        var maxIndex = bonuses.LevelBonuses.Length - 1;
        if (currentLevel > maxIndex)
        {
            currentLevel = maxIndex;
        }

        return currentLevel >= 0 ? bonuses.LevelBonuses[currentLevel] : bonuses.DefaultBonus;
    }
}
