/*
 * Weighted prefab entry with minimum and maximum spawn counts, plus a static picker.
 * GetRandomSpawnable filters entries against counts already recorded in the caller's dictionary,
 * gives priority to entries still below their minimum, shuffles the candidates, picks one by
 * weight and increments its count. ScaleMinMax rescales the limits from the values first seen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

[Serializable]
public class Spawnable
{
    #region Fields
    [SerializeField]
    private GameObject prefab;
    [SerializeField]
    [Range(0, 1)]
    private float weight;
    [SerializeField]
    private Vector2 minMax;
    private Vector2? originalMinMax;
    #endregion
    #region Properties
    public GameObject Prefab => prefab;
    public virtual float Weight => weight;
    public string SpawnKey => prefab ? prefab.name : string.Empty;
    #endregion
    /// <summary>
    /// Static scratch lists, reused and cleared by every call.
    /// </summary>
    private static List<Spawnable> spawnablesWithMinimum = new();
    private static List<Spawnable> spawnablesToProcess = new();

    public static GameObject GetRandomSpawnable(Spawnable[] spawnables, Dictionary<string, int> spawnablesSpawned)
    {
        spawnablesWithMinimum.Clear();
        spawnablesToProcess.Clear();

        foreach (Spawnable spawnable in spawnables)
        {
            // Counts are keyed by prefab name, so entries whose prefabs share a name share one
            // count; a missing key reads as 0.
            spawnablesSpawned.TryGetValue(spawnable.SpawnKey, out int spawned);

            if (spawnable.minMax.x > 0)
            {
                if (spawned < spawnable.minMax.x) spawnablesWithMinimum.Add(spawnable);
            }

            // Ordinary candidates stop being collected once any entry below its minimum is found,
            // because that list replaces them.
            if (spawnablesWithMinimum.Count <= 0)
            {
                // A maximum below 1 means no cap; for example, a maximum of 3 with 3 already
                // spawned excludes the entry.
                if (spawnable.minMax.y < 1 || spawned < spawnable.minMax.y) spawnablesToProcess.Add(spawnable);
            }
        }

        if (spawnablesWithMinimum.Count > 0)
        {
            spawnablesToProcess.Clear();
            spawnablesToProcess.AddRange(spawnablesWithMinimum);
        }

        spawnablesToProcess.Shuffle();
        float totalWeights = 0f;

        foreach (Spawnable spawnable in spawnablesToProcess)
        {
            totalWeights += spawnable.Weight;
        }

        // Roll example: with weights 0.2 and 0.5 and a roll of 0.4, the first entry leaves 0.2 and
        // the second reaches -0.1 and is picked.
        float random = Random.Range(0f, totalWeights);

        foreach (Spawnable spawnable in spawnablesToProcess)
        {
            random -= spawnable.Weight;
            spawnablesSpawned.TryGetValue(spawnable.SpawnKey, out int spawned);

            // When the candidates are below-minimum entries, this clause picks the first shuffled
            // one whatever the roll.
            if (random <= 0 || spawned < spawnable.minMax.x)
            {
                if (!spawnablesSpawned.TryAdd(spawnable.SpawnKey, 1)) spawnablesSpawned[spawnable.SpawnKey]++;
                return spawnable.Prefab;
            }
        }

        // Reached when no candidate passed the filters, for example when every entry has hit its
        // maximum.
        Debug.LogError("Nothing to spawn!");
        return null;
    }

    public void ScaleMinMax(float scaleFactor)
    {
        // The first call stores the serialized limits, so scaling never compounds: (2,4) scaled by
        // 1.5 gives (3,6) on every call.
        if (originalMinMax == null) originalMinMax = minMax;

        minMax = originalMinMax.Value * scaleFactor;
    }
}
