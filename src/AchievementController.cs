/*
 * Unlocks Steam achievements for completed levels. On start it asks Steam for the current user
 * stats, if Steam is initialized. A caller passes a level key to the static
 * ShowSteamLevelAchievement, which forwards it to the singleton instance. The key is used only if
 * it matches the name of an entry in LevelCompletionKeys, and ProcessAchievement then sets and
 * stores the achievement.
 */
using UnityEngine;

public class AchievementController : ProtectedSingletonBehavior<AchievementController>
{
    public LevelProgressKey[] LevelCompletionKeys;

    private const string HardSuffix = "_Hard";

    protected override void ProcessStart()
    {
        if (!SteamManager.Initialized)
        {
            return;
        }

        Steamworks.SteamUserStats.RequestCurrentStats();
    }

    public static void ShowSteamLevelAchievement(string levelKey)
    {
        if (Instance)
        {
            Instance.DoShowSteamLevelAchievement(levelKey);
        }
    }

    private void DoShowSteamLevelAchievement(string levelKey)
    {
        if (IsCompletionKey(levelKey))
        {
            ProcessAchievement(levelKey);
        }
    }

    public static void ProcessAchievement(string achievementName)
    {
        if (Global.HardMode)
        {
            // The suffix is added before the Steam check, so in hard mode a key of "Level1"
            // becomes "Level1_Hard".
            achievementName += HardSuffix;
        }

        if (!SteamManager.Initialized)
        {
            return;
        }

        bool achievementNotPreviouslyAchieved;
        Steamworks.SteamUserStats.GetAchievement(achievementName, out achievementNotPreviouslyAchieved);
        // Steam reports through the out value whether the achievement is already unlocked, and
        // when it is, nothing is set or stored again.
        if (achievementNotPreviouslyAchieved)
        {
            return;
        }

        Steamworks.SteamUserStats.SetAchievement(achievementName);
        Steamworks.SteamUserStats.StoreStats();
    }

    private bool IsCompletionKey(string levelKey)
    {
        // Keys are matched against each entry's name with ordinal, case-sensitive equality, and an
        // empty array matches nothing.
        foreach (var completionKey in LevelCompletionKeys)
        {
            if (completionKey.name == levelKey)
            {
                return true;
            }
        }

        return false;
    }
}
