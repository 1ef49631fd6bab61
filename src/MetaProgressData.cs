/*
 * Holds persistent meta progress: total experience, quest giver experience and per-class records.
 * Per-class records are looked up through a dictionary, and a list mirrors them. Initialize
 * rebuilds the dictionary from the list. PrepareForSerialization copies the dictionary back into
 * the list, so changes made through the dictionary reach the list only when that method runs.
 * Levels come from experience thresholds given by MathFormulas.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class MetaProgressData
{
    public int TotalExperience;
    public QuestGiverData HelenaQuestData = new();
    public bool CanUnlockHoarder;
    public const int MaxLevel = 99;

    public Dictionary<PlayerClassData.PlayerClassType, ClassProgressData> ClassProgress = new();
    public List<ClassProgressData> ClassProgressDatum = new();

    /// <summary>
    /// If the list holds the same class type twice, TryAdd keeps the first entry and drops the
    /// later ones.
    /// </summary>
    public void Initialize()
    {
        ClassProgress.Clear();
        foreach (var progressData in ClassProgressDatum)
        {
            ClassProgress.TryAdd(progressData.PlayerClassType, progressData);
        }

        if (HelenaQuestData == null) HelenaQuestData = new QuestGiverData();
        // ExpStartAddValues is not serialized, so it has to be set again here after every load.
        // Quest levels depend on it, so Initialize must run before any quest level lookup.
        HelenaQuestData.ExpStartAddValues = new Vector2Int(60, 80);
    }

    /// <summary>
    /// Each record is copied into a new ClassProgressData, so the list does not share objects with
    /// the dictionary.
    /// </summary>
    public void PrepareForSerialization()
    {
        ClassProgressDatum.Clear();
        foreach(var progress in ClassProgress)
        {
            ClassProgressDatum.Add(new ClassProgressData
            {
                PlayerClassType = progress.Value.PlayerClassType,
                HighestLevelNormal = progress.Value.HighestLevelNormal,
                HighestLevelHard = progress.Value.HighestLevelHard,
                ClearNormal = progress.Value.ClearNormal,
                ClearNormalFull = progress.Value.ClearNormalFull,
                ClearHard = progress.Value.ClearHard,
                ClearHardFull = progress.Value.ClearHardFull,
                HighestRoundNormal = progress.Value.HighestRoundNormal,
                HighestRoundHard = progress.Value.HighestRoundHard
            });
        }
    }

    /// <summary>
    /// Returns the first level whose threshold is above the total experience. If the total reaches
    /// the thresholds for levels 0 to 4 but not level 5, the result is 5. Zero experience returns
    /// 0, and reaching every threshold returns MaxLevel.
    /// </summary>
    public int GetLevel()
    {
        if (TotalExperience == 0)
            return 0;

        for (var i = 0; i < MaxLevel; i++)
        {
            var requiredExp = GetLevelExperience(i);
            if (TotalExperience >= requiredExp) continue;
            return i;
        }

        return MaxLevel;
    }

    public static int GetLevelExperience(int level)
    {
        return MathFormulas.GetLevelExperience(level, 100, 55);
    }
}

[System.Serializable]
public class ClassProgressData
{
    public PlayerClassData.PlayerClassType PlayerClassType;
    public int HighestLevelNormal;
    public int HighestLevelHard;
    public int HighestRoundNormal;
    public int HighestRoundHard;
    public bool ClearNormal;
    public bool ClearNormalFull;
    public bool ClearHard;
    public bool ClearHardFull;
}

[System.Serializable]
public class QuestGiverData
{
    public int MyTotalExperience;
    public int ExpStartValue;
    public int ExpEndValue;

    const int MaxLevel = 99;


    [System.NonSerialized]
    public Vector2Int ExpStartAddValues;
    
    public int GetLevel()
    {
        if (MyTotalExperience == 0)
            return 0;

        for (var i = 0; i < MaxLevel; i++)
        {
            var requiredExp = GetLevelExperience(i);
            if (MyTotalExperience >= requiredExp) continue;
            return i;
        }

        return MaxLevel;
    }
    
    public int GetLevelExperience(int level)
    {
        return MathFormulas.GetLevelExperience(level, ExpStartAddValues.x, ExpStartAddValues.y);
    }
}
