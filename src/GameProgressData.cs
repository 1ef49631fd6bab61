using System.Collections.Generic;

/// <summary>
/// The saved record of one mode (normal or hard): stored essence, bests, counts, the state of each
/// level key and the completed quests kept for the next run. Saved by SaveLoadFile's
/// BinaryFormatter inside GameSaveData, so it holds only plain values.
/// </summary>
[System.Serializable]
public class GameProgressData
{
    public int Essence;
    public float BestCompletionTime;
    public int HighestKills;
    public int HighestLevel;
    public int Deaths;
    public int Victories;
    public List<LevelProgressData> LevelProgressDatum = new List<LevelProgressData>();

    /// <summary>
    /// Null in saves made before it existed; Global sets it after loading.
    /// </summary>
    public List<Quests.QuestData> CompletedQuestsData { get; set; } = new List<Quests.QuestData>();

    /// <summary>
    /// Null when the key has no entry yet.
    /// </summary>
    public LevelProgressData GetLevelProgressData(string levelKey)
    {
        foreach (var levelProgressData in LevelProgressDatum)
        {
            if (levelProgressData.levelKey == levelKey)
            {
                return levelProgressData;
            }
        }
        return null;
    }

    /// <summary>
    /// True when the candidate reaches at least as far as the best key: a higher letter, or the
    /// same letter and a level as high. A maw key beats any other area.
    /// </summary>
    public static bool IsNewAreaRecord(LevelProgressKey candidate, LevelProgressKey best)
    {
        var candidateMaw = candidate.LevelType == LevelProgressKey.AreaLevelType.MawOfSin;
        var bestMaw = best.LevelType == LevelProgressKey.AreaLevelType.MawOfSin;
        if (candidateMaw != bestMaw)
        {
            return candidateMaw;
        }
        return candidate.TotalLevel >= best.TotalLevel;
    }

    /// <summary>
    /// The letter and level of an area key, such as "B-3"; "N/A" for no key.
    /// </summary>
    public static string GetLetterLevelString(LevelProgressKey levelProgressKey)
    {
        if (levelProgressKey == null)
        {
            return "N/A";
        }

        switch (levelProgressKey.LevelType)
        {
            case LevelProgressKey.AreaLevelType.None:
                return levelProgressKey.name;
            case LevelProgressKey.AreaLevelType.MawOfSin:
                return "Maw of Sin";
            case LevelProgressKey.AreaLevelType.TrialOfResolve:
                return $"Trial {levelProgressKey.AreaLetter}";
            default:
                return $"{levelProgressKey.AreaLetter}-{levelProgressKey.AreaLevel}";
        }
    }
}
