/*
 * Picks maze contents at random, weighted by each entry's probability, and skips entries whose
 * unlock condition is not met. Each subclass carries one kind of spawnable and supplies the name
 * used as a key when picks are counted in an optional dictionary. ProbabilityMultiplier can be set
 * at runtime to scale an entry's serialized weight without changing it.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public abstract class MazeSpawnable
{
    [SerializeField] private float probability;
    [SerializeField] private int limit;
    [SerializeField] private UnlockData unlockData;
    public abstract string GetName();

    /// <summary>
    /// A locked entry weighs 0 whatever its multiplier. Otherwise the weight is scaled: a
    /// probability of 2 with a multiplier of 1.5 gives 3.
    /// </summary>
    public float Probability => unlockData != null && !unlockData.IsUnlocked() ? 0 : probability * ProbabilityMultiplier;
    public float ProbabilityMultiplier { get; set; } = 1;
    public int Limit => limit;
    public UnlockData UnlockData => unlockData;

    /// <summary>
    /// Appends only entries that have no unlock data or are already unlocked, so locked entries
    /// never reach the list.
    /// </summary>
    public static void AddSpawnableToList(IEnumerable<MazeSpawnable> spawnableToAdd, List<MazeSpawnable> spawnables)
    {
        foreach (var spawnable in spawnableToAdd)
        {
            if (spawnable.UnlockData != null && !spawnable.UnlockData.IsUnlocked()) continue;
            spawnables.Add(spawnable);
        }
    }

    /// <summary>
    /// This is a roulette pick. Each weight is subtracted from a random value in [0, total], and
    /// the first entry that brings the value to zero or below wins. With weights 1 and 3 the total
    /// is 4, and a roll of 2.5 gives 1.5, then -1.5, so the second entry is picked. The chosen
    /// entry's name is counted in the dictionary when one is given.
    /// </summary>
    public static MazeSpawnable GetRandomSpawnable(List<MazeSpawnable> spawnables, Dictionary<string, int> spawnableDictionary = null)
    {
        if (spawnables.Count == 0)
        {
            Debug.LogError("Spawnables list is empty!");
            return null;
        }
        
        float totalProbability = 0f;
        foreach (var spawnable in spawnables)
        {
            totalProbability += spawnable.Probability;
        }
        
        // When every weight is zero there is nothing to pick, so null is returned before rolling.
        if(totalProbability == 0) return null;
        
        var randomValue = Random.Range(0, totalProbability);
        foreach (var spawnable in spawnables)
        {
            randomValue -= spawnable.Probability;
            if (randomValue > 0) continue;
            if(spawnableDictionary != null) AddToSpawnableDictionary(spawnable.GetName(), spawnableDictionary);
            return spawnable;
        }
        
        Debug.LogError("Nothing to spawn!");
        return null;
    }

    /// <summary>
    /// Starts a name at 1 on its first pick and increments it after that.
    /// </summary>
    private static void AddToSpawnableDictionary(string key, Dictionary<string, int> spawnableDictionary)
    {
        if (spawnableDictionary.ContainsKey(key))
        {
            spawnableDictionary[key]++;
        }
        else
        {
            spawnableDictionary.Add(key, 1);
        }
    }
}

[System.Serializable]
public class MazeSpawnableItemPerk : MazeSpawnable
{
    [SerializeField] private PerkDataEquip.EquipPerkType equipPerkType;
    public PerkDataEquip.EquipPerkType EquipPerkType => equipPerkType;
    public override string GetName() => $"{EquipPerkType}";
}

[System.Serializable]
public class MazeSpawnableEssence : MazeSpawnable
{
    [SerializeField] private Food food;
    [SerializeField] private ResourceType resourceType;
    public Food Food => food;
    public ResourceType ResourceType => resourceType;
    public override string GetName() => resourceType.ToString();
}

[System.Serializable]
public class MazeSpawnableMaterial : MazeSpawnable
{
    [SerializeField] private Material spawnableMaterial;
    public Material SpawnableMaterial => spawnableMaterial;
    public override string GetName() => spawnableMaterial.name;
}

[System.Serializable]
public class MazeSpawnableSecretRoom : MazeSpawnable
{
    [SerializeField] private SecretRoom secretRoom;
    public SecretRoom SecretRoom => secretRoom;
    public override string GetName() => secretRoom.name;
}

[System.Serializable]
public class MazeSpawnableGameObject : MazeSpawnable
{
    [SerializeField] private GameObject spawnableGameObject;
    [SerializeField] private ObjectType objectType;
    
    public Transform SpawnableTransform => spawnableGameObject ? spawnableGameObject.transform : null;
    public ObjectType GameObjectType => objectType;
    public override string GetName() => spawnableGameObject.name;

    public enum ObjectType
    {
        Weapon,
        Enemy,
        Static,
        Other,
        Currency,
        WallBound
    }
}
