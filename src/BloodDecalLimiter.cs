/*
 * Caps how many blood decals exist at once. The static Add and Remove calls forward to the
 * singleton instance, which keeps decals in the order they arrive and destroys the oldest once
 * more than BloodDecalMax are tracked.
 */
using System.Collections.Generic;
using ch.sycoforge.Decal;
using JetBrains.Annotations;
using UnityEngine;

[UsedImplicitly]
public class BloodDecalLimiter : ProtectedSingletonBehavior<BloodDecalLimiter>
{
    private List<DecalTracker> bloodDecals = new();
    public const int BloodDecalMax = 50;

    public static void AddBloodDecal(DecalTracker decalTracker)
    {
        // With no live instance, the decal is simply not tracked.
        if (Instance)
            Instance.DoAddBloodDecal(decalTracker);
    }

    private void DoAddBloodDecal(DecalTracker decalTracker)
    {
        bloodDecals.Add(decalTracker);

        //Destroy any blood decals over the allowed count
        int destroyCount = Instance.bloodDecals.Count - BloodDecalMax;
        if (destroyCount <= 0)
            return;

        // The oldest entries are at the front. For example, 52 tracked gives a destroyCount of 2,
        // so index 1 is removed and then index 0; going backwards keeps each RemoveAt from
        // shifting the next target.
        for (int i = destroyCount - 1; i >= 0; i--)
        {
            Destroy(bloodDecals[i].gameObject);
            bloodDecals.RemoveAt(i);
        }
    }

    public static void RemoveBloodDecal(DecalTracker decalTracker)
    {
        if (Instance)
            Instance.DoRemoveBloodDecal(decalTracker);
    }

    private void DoRemoveBloodDecal(DecalTracker decalTracker)
    {
        bloodDecals.Remove(decalTracker);
    }
}
