/*
 * Serializable pairing of a master unlock with the unlocks that share its gating.
 */
using System;

[Serializable]
public class SharedUnlockData
{
    public UnlockData MasterUnlock;
    public UnlockData[] SharedUnlocks;
}
