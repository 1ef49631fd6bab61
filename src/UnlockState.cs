/*
 * Singleton that holds specific unlock assets and answers questions about them through static
 * members. The essence cap starts at 25000 and grows by a fixed amount for each unlocked minor or
 * major cap unlock. The four named flags check only the first level progress key of their asset
 * rather than calling IsUnlocked. Every static member returns zero or false when no instance
 * exists.
 */
using System;
using UnityEngine;

[Serializable]
public class UnlockState : ProtectedSingletonBehavior<UnlockState>
{
    [SerializeField]
    private UnlockData weaponInfusionUnlock;
    [SerializeField]
    private UnlockData vitalityInfusionUnlock;
    [SerializeField]
    private UnlockData partingGiftUnlock;
    [SerializeField]
    private UnlockData pinsAndNeedlesUnlock;
    [SerializeField]
    private UnlockData[] minorEssenceCapUnlocks;
    [SerializeField]
    private UnlockData[] majorEssenceCapUnlocks;

    public const int BaseEssenceCapValue = 25000;
    public const int MinorEssenceCapValue = 5000;
    public const int MajorEssenceCapValue = 10000;

    public static int GetEssenceCap()
    {
        if (!Instance)
        {
            return 0;
        }
        return Instance.DoGetEssenceCap();
    }

    private int DoGetEssenceCap()
    {
        // Example: with two minor and one major cap unlock unlocked, the cap is 25000 + 2 × 5000 +
        // 10000 = 45000.
        int num = BaseEssenceCapValue;
        UnlockData[] array = minorEssenceCapUnlocks;
        foreach (UnlockData unlockData in array)
        {
            if (unlockData.IsUnlocked())
            {
                num += MinorEssenceCapValue;
            }
        }
        UnlockData[] array2 = majorEssenceCapUnlocks;
        foreach (UnlockData unlockData2 in array2)
        {
            if (unlockData2.IsUnlocked())
            {
                num += MajorEssenceCapValue;
            }
        }
        return num;
    }

    public static bool WeaponInfusionUnlocked
    {
        get
        {
            // The bool cast uses Unity's object check before the key lookup runs. Only key index 0
            // is read, so an asset with no keys makes this getter throw.
            return (bool)Instance && LevelProgressData.CompletedLevel(Instance.weaponInfusionUnlock.LevelProgressKeys[0]);
        }
    }

    public static bool VitalityInfusionUnlocked
    {
        get
        {
            return (bool)Instance && LevelProgressData.CompletedLevel(Instance.vitalityInfusionUnlock.LevelProgressKeys[0]);
        }
    }

    public static bool PartingGiftUnlocked
    {
        get
        {
            return (bool)Instance && LevelProgressData.CompletedLevel(Instance.partingGiftUnlock.LevelProgressKeys[0]);
        }
    }

    public static bool PinsAndNeedlesUnlocked
    {
        get
        {
            return (bool)Instance && LevelProgressData.CompletedLevel(Instance.pinsAndNeedlesUnlock.LevelProgressKeys[0]);
        }
    }
}
