/*
 * Singleton that spawns resource pickups from a weighted list of essence entries and tracks them
 * so they can all be destroyed later. Each spawn first reweights the entries from potion stock and
 * the Alchemist perk. It then picks a prefab by requested type or at random, and swaps it for gold
 * essence when class or full inventory rules it out. Finally it scales the value by difficulty and
 * instantiates the pickup under the temporary-objects parent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FoodController : ProtectedSingletonBehavior<FoodController>
{
	[SerializeField]
	private float essenceUITargetCameraOffset = 1f;
	private readonly List<Food> foodSpawned = new List<Food>();
	private readonly List<MazeSpawnable> spawnableFood = new List<MazeSpawnable>();
	[SerializeField]
	private List<MazeSpawnableEssence> mazeSpawnableEssences;
	[SerializeField]
	private RectTransform goldEssenceUITarget;
	[SerializeField]
	private RectTransform vitalEssenceUITarget;
	[SerializeField]
	private RectTransform magicEssenceUITarget;
	[SerializeField]
	private RectTransform sinfulEssenceUITarget;
	public static FoodController GetInstance()
	{
		return Instance;
	}
	public RectTransform GoldEssenceUITarget => goldEssenceUITarget;
	public RectTransform VitalEssenceUITarget => vitalEssenceUITarget;
	public RectTransform MagicEssenceUITarget => magicEssenceUITarget;
	public RectTransform SinfulEssenceUITarget => sinfulEssenceUITarget;
	public float EssenceUITargetCameraOffset => essenceUITargetCameraOffset;
	/// <summary>
	/// Every entry must be a MazeSpawnableEssence, because the spawn code casts each one to that
	/// type.
	/// </summary>
	protected override void ProcessAwake()
	{
		spawnableFood.AddRange(mazeSpawnableEssences);
	}
	/// <summary>
	/// Static entry point; it does nothing when no instance exists.
	/// </summary>
	public static void SpawnFood(Vector3 pos, int value, ResourceType? foodType = null, bool guaranteeEssence = false, bool autoFollow = false)
	{
		if ((bool)Instance)
		{
			Instance.DoSpawnFood(pos, value, foodType, guaranteeEssence, autoFollow);
		}
	}
	private void DoSpawnFood(Vector3 pos, int value, ResourceType? foodType = null, bool guaranteeEssence = false, bool autoFollow = false)
	{
		foreach (MazeSpawnableEssence item in spawnableFood)
		{
			bool flag = PlayerLogic.Player.PlayerInventory.HealthPotions < 2;
			bool flag2 = PlayerLogic.Player.PlayerInventory.WizardOils < 2;
			bool flag3 = item.ResourceType == ResourceType.Health && flag;
			bool flag4 = item.ResourceType == ResourceType.Mana && flag2;
			float num = 1f;
			if (PlayerLogic.Player.HasPermanentPerkType(PerkDataPermanent.PermanentPerkType.Alchemist))
			{
				num = 1f + Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.Alchemist).SecondaryPercentValue;
			}
			// Example: with Alchemist at 0.25 and one health potion, health entries get weight 2 ×
			// 1.25 = 2.5 and the rest get 1.25.
			item.ProbabilityMultiplier = (float)(flag3 || flag4 ? 2 : 1) * num;
		}
		Food foodPrefab = null;
		// A requested type takes the first entry with a prefab of that type. If no type is
		// requested, or none matches, an entry is drawn at random.
		if (foodType.HasValue)
		{
			foreach (MazeSpawnable item2 in spawnableFood)
			{
				Food food = ((MazeSpawnableEssence)item2).Food;
				if (food == null)
				{
					continue;
				}
				ResourceType resourceType = food.ResourceType;
				ResourceType? resourceType2 = foodType;
				if (resourceType == resourceType2.GetValueOrDefault() && resourceType2.HasValue)
				{
					foodPrefab = food;
					break;
				}
			}
		}
		if (foodPrefab == null)
		{
			foodPrefab = ((MazeSpawnableEssence)MazeSpawnable.GetRandomSpawnable(spawnableFood)).Food;
		}
		// An entry without a prefab spawns nothing, unless Hoard is active or the caller
		// guarantees essence, in which case gold essence is used instead.
		if (foodPrefab == null)
		{
			if (!(PlayerLogic.Player.SpecialAbility.IsActive<SpecialAbilities.Hoard>() | guaranteeEssence))
			{
				return;
			}
			foodPrefab = GetGoldEssence();
		}
		ResourceType resourceType3 = foodPrefab.ResourceType;
		PlayerClassData.PlayerClassType myType = Global.PlayerClass.MyType;
		bool flag5 = myType == PlayerClassData.PlayerClassType.Berserker && (resourceType3 == ResourceType.Health || resourceType3 == ResourceType.Mana);
		bool flag6 = myType == PlayerClassData.PlayerClassType.Vampire && resourceType3 == ResourceType.Health;
		bool flag7 = myType == PlayerClassData.PlayerClassType.Stalker && resourceType3 == ResourceType.Mana;
		bool flag8 = resourceType3 == ResourceType.Health && PlayerLogic.Player.PlayerInventory.HealthPotions >= PlayerLogic.PlayerInventory.PotionMax;
		bool flag9 = resourceType3 == ResourceType.Mana && PlayerLogic.Player.PlayerInventory.WizardOils >= PlayerLogic.PlayerInventory.PotionMax;
		if (flag5 || flag6 || flag7 || flag8 || flag9)
		{
			foodPrefab = GetGoldEssence();
		}
		resourceType3 = foodPrefab.ResourceType;
		// The value is scaled after any swap but is only applied to essence; other types keep
		// their own FoodValue.
		value = Mathf.FloorToInt(value * MathFormulas.StandardDifficultyScaleMultiplier(GameSession.AreasCompleted));
		Food food2 = UnityEngine.Object.Instantiate(foodPrefab, pos, Quaternion.identity, TempObjects.ActiveParent);
		PlayerLogic.Player.AddToRoomCulling(food2.gameObject);
		switch (resourceType3)
		{
		case ResourceType.Essence:
			food2.FoodValue = value;
			break;
		default:
			// An unknown resource type throws after the object has already been instantiated.
			throw new ArgumentOutOfRangeException();
		case ResourceType.Health:
		case ResourceType.Mana:
		case ResourceType.SinfulOffering:
			break;
		}
		foodSpawned.Add(food2);
		if (autoFollow)
		{
			food2.StartFollowingPlayer();
		}

		// Returns the first essence-type entry that has a prefab, or null if there is none.
		Food GetGoldEssence()
		{
			foreach (MazeSpawnable item3 in spawnableFood)
			{
				MazeSpawnableEssence mazeSpawnableEssence2 = item3 as MazeSpawnableEssence;
				if (mazeSpawnableEssence2 != null && mazeSpawnableEssence2.ResourceType == ResourceType.Essence && (bool)mazeSpawnableEssence2.Food)
				{
					return mazeSpawnableEssence2.Food;
				}
			}
			return null;
		}
	}
	public static void ClearFood()
	{
		if ((bool)Instance)
		{
			Instance.DoClearFood();
		}
	}
	private void DoClearFood()
	{
		foreach (Food item in foodSpawned)
		{
			// Pickups that were already eaten have been destroyed and compare equal to null, so
			// they are skipped.
			if (item != null)
			{
				UnityEngine.Object.Destroy(item.gameObject);
			}
		}
		foodSpawned.Clear();
	}
}
