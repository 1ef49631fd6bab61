using UI;

/// <summary>
/// The saved state of one level key, by the key asset's name.
/// </summary>
[System.Serializable]
public class LevelProgressData
{
    public string levelKey;
    public ProgressBlock.ProgressState progressState;

    /// <summary>
    /// Read from the active mode's record.
    /// </summary>
    public static bool VisitedLevel(LevelProgressKey levelProgressKey)
    {
        var levelProgressData = Global.ActiveProgressData.GetLevelProgressData(levelProgressKey.name);
        return levelProgressData != null && levelProgressData.progressState >= ProgressBlock.ProgressState.VisitedNotCompleted;
    }

    public static bool CompletedLevel(LevelProgressKey levelProgressKey)
    {
        var levelProgressData = Global.ActiveProgressData.GetLevelProgressData(levelProgressKey.name);
        return levelProgressData != null && levelProgressData.progressState == ProgressBlock.ProgressState.VisitedCompleted;
    }
}
