/*
 * ScriptableObject describing one unlock: its display data plus the rules that decide whether it
 * is unlocked. An unlock absent from Global.AllUnlockData counts as unlocked. A group member
 * without a master is unlocked once all of its shared unlocks are. Otherwise, completing any one
 * of its level progress keys unlocks it. The two shared helpers return a meaningful result only
 * when a master unlock is set.
 */
using System.Linq;
using UnityEngine;

[CreateAssetMenu(menuName = "Game Data/Unlock Data")]
public class UnlockData : ScriptableObject
{
    public enum SpecialUnlock
    {
        None,
        Area,
        Technique,
    }

    public Sprite Icon;
    [TextArea]
    public string Description;
    public string OverrideName;
    public bool ExcludeFromDemo;
    public SpecialUnlock MySpecialUnlock;
    public SharedUnlockData MySharedUnlockData;
    public LevelProgressKey[] LevelProgressKeys;

    public string GetName()
    {
        // Falls back to the asset's own name when no override is set.
        if (string.IsNullOrEmpty(OverrideName))
        {
            return name;
        }
        return OverrideName;
    }

    public bool SharedButLocked()
    {
        return MySharedUnlockData.MasterUnlock && !SharedAndUnlocked();
    }

    public bool SharedAndUnlocked()
    {
        if (!MySharedUnlockData.MasterUnlock)
        {
            return false;
        }
        // Requires every shared unlock and this unlock itself. With an empty array this reduces to
        // IsUnlocked.
        foreach (UnlockData myUnlock in MySharedUnlockData.SharedUnlocks)
        {
            if (!myUnlock.IsUnlocked())
            {
                return false;
            }
        }
        return IsUnlocked();
    }

    public bool IsUnlocked()
    {
        if (!Global.AllUnlockData.Contains(this))
        {
            return true;
        }
        if (MySharedUnlockData.SharedUnlocks is { Length: > 0 } && !MySharedUnlockData.MasterUnlock)
        {
            foreach (UnlockData myUnlock in MySharedUnlockData.SharedUnlocks)
            {
                if (!myUnlock.IsUnlocked())
                {
                    return false;
                }
            }
            return true;
        }
        // An empty key list leaves the unlock locked.
        foreach (LevelProgressKey levelProgressKey in LevelProgressKeys)
        {
            if (LevelProgressData.CompletedLevel(levelProgressKey))
            {
                return true;
            }
        }
        return false;
    }
}
