/*
 * Holds the serialized loot and weapon pools, builds per-class filtered copies of them, and spawns
 * pickups on request. SpawnLoot draws one float and tests it against four weights in a fixed
 * order: essence, drop chest, equipment, weapon. Essence and chest outcomes are handled on the
 * spot. Equipment and weapons are gathered into a reused candidate list, which
 * SpawnMazeSpawnableLoot picks from, instantiates and passes to ProcessEquipment or ProcessWeapon.
 * The class-filtered lists start empty and are only appended to inside the ProcessAwake delegate,
 * so draws that rely on them find nothing until that delegate has run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Static members forward to Instance. The spawn and highlight entry points return null when no
/// instance exists, but the pool accessors and name lookups dereference Instance directly.
/// </summary>
public class LootController : ProtectedSingletonBehavior<LootController> {

    #region Singleton Access Points

    /// <summary>
    /// Returns the serialized array itself, so callers share it with the controller.
    /// </summary>
    public static MazeSpawnableGameObject[] SpawnableLoot {
        get { return Instance.spawnableLoot; }
    }

    public static MazeSpawnableGameObject[] SpawnableWeapons {
        get { return Instance.spawnableWeapons; }
    }

    /// <summary>
    /// Returns the live list that the ProcessAwake delegate fills, not a copy.
    /// </summary>
    public static List<MazeSpawnableGameObject> ClassFilteredSpawnableLoot {
        get { return Instance.classFilteredSpawnableLoot; }
    }

    public static List<MazeSpawnableGameObject> ClassFilteredSpawnableWeapons {
        get { return Instance.classFilteredSpawnableWeapons; }
    }

    /// <summary>
    /// The filtering runs in a delegate handed to the Global singleton's DoAfterAwake, so
    /// Global.PlayerClass is read when that delegate runs rather than during this Awake. Mage keeps
    /// every projectile weapon and Gladiator every non-projectile one. The named classes keep only
    /// listed names of the matching kind, Monk gets none, and any other class gets the whole array.
    /// </summary>
    protected override void ProcessAwake() {
        ProtectedSingletonBehavior<Global>.DoAfterAwake(delegate {
            switch (Global.PlayerClass.MyType) {
                case PlayerClassData.PlayerClassType.Mage:
                    FilterWeapons(null);
                    break;
                case PlayerClassData.PlayerClassType.Gladiator:
                    FilterWeapons(null, false);
                    break;
                case PlayerClassData.PlayerClassType.Warlock:
                    // Sets passed with staves left true keep a name only if its pickup is a
                    // projectile weapon. Sets passed with false keep only non-projectile matches.
                    var warlockWeaponSpawns = new HashSet<string>() {
                        "Soul Lance",
                        "Mortal Coil",
                        "Hellfire",
                        "Blizzard",
                        "Blood Cross"
                    };
                    FilterWeapons(warlockWeaponSpawns);
                    break;
                case PlayerClassData.PlayerClassType.Paladin:
                    var paladinWeaponSpawns = new HashSet<string>() {
                        "Morning Star",
                        "Longsword",
                        "Sceptre",
                        "Divine Judgement"
                    };
                    FilterWeapons(paladinWeaponSpawns, false);
                    break;
                case PlayerClassData.PlayerClassType.Berserker:
                    var berserkerWeaponSpawns = new HashSet<string>() {
                        "Hundred Man Slayer",
                        "Ram Dao",
                        "Divine Radiance",
                        "Two Hundred Man Slayer"
                    };
                    FilterWeapons(berserkerWeaponSpawns, false);
                    break;
                case PlayerClassData.PlayerClassType.Hunter:
                    var hunterWeaponSpawns = new HashSet<string>() {
                        "Spear",
                        "Halberd",
                        "Serpent Stinger",
                        "Guan Dao",
                        "Twinspears",
                        "Divine Judgement"
                    };
                    FilterWeapons(hunterWeaponSpawns, false);
                    break;
                case PlayerClassData.PlayerClassType.Reaper:
                    var reaperWeaponSpawns = new HashSet<string>() {
                        "Sickle",
                        "Scythe"
                    };
                    FilterWeapons(reaperWeaponSpawns, false);
                    break;
                case PlayerClassData.PlayerClassType.Vampire:
                    var vampireWeaponSpawns = new HashSet<string>() {
                        "Blood Cross",
                        "Blood Ritual"
                    };
                    FilterWeapons(vampireWeaponSpawns);
                    break;
                case PlayerClassData.PlayerClassType.Duelist:
                    var duelistWeaponSpawns = new HashSet<string>() {
                        "Katanas",
                        "Rapiers",
                        "Two Hundred Man Slayer",
                        "Twinspears",
                        "Cleavers"
                    };
                    FilterWeapons(duelistWeaponSpawns, false);
                    break;
                case PlayerClassData.PlayerClassType.Stalker:
                    var stalkerWeaponSpawns = new HashSet<string>() {
                        "Sword",
                        "Cleaver",
                        "Cleavers",
                        "Sickle",
                        "Longsword"
                    };
                    FilterWeapons(stalkerWeaponSpawns, false);
                    break;
                case PlayerClassData.PlayerClassType.Enigma:
                    // Takes a random sample. A copy is shuffled so the serialized order is
                    // untouched, then weapons with positive Probability are added until the count
                    // from Random.Range(3, 10) runs out. Integer Range excludes its maximum, so 3
                    // to 9 weapons are added, or fewer if not enough qualify. For example, with a
                    // count of 3 the third addition brings index to 0 and breaks the loop.
                    var copiedWeapons = new List<MazeSpawnableGameObject>(SpawnableWeapons);
                    IListExtensions.Shuffle(copiedWeapons);
                    var index = Random.Range(3, 10);
                    foreach (var mazeSpawnableGameObject in copiedWeapons) {
                        if (mazeSpawnableGameObject.Probability <= 0) {
                            continue;
                        }
                        
                        classFilteredSpawnableWeapons.Add(mazeSpawnableGameObject);
                        --index;
                        if (index < 1) {
                            break;
                        }
                    }
                    
                    break;
                // Monk gets an empty weapon list. In DoSpawnLoot, Monk only receives weapons
                // through the lucky-staff roll, which draws from the full array.
                case PlayerClassData.PlayerClassType.Monk:
                    break;
                // Every class not named above, Hoarder included, gets the whole weapon array.
                default:
                    classFilteredSpawnableWeapons.AddRange(spawnableWeapons);
                    break;
            }
            
            // Hoarder is the only class whose class-filtered loot stays empty, and DoSpawnLoot
            // also skips the equipment branch for it.
            if (Global.PlayerClass.MyType != PlayerClassData.PlayerClassType.Hoarder) {
                classFilteredSpawnableLoot.AddRange(spawnableLoot);
            } 
        });
    }

    /// <summary>
    /// Walks the array backwards, so matches land in the filtered list in reverse serialized order.
    /// Entries without a WeaponPickUp are skipped. When staves is true only projectile weapons are
    /// kept, and when false only non-projectile ones. A null set accepts every name; otherwise
    /// GetName must exactly match a set entry.
    /// </summary>
    private void FilterWeapons(HashSet<string> includedWeapons, bool staves = true) {
        for (var i = spawnableWeapons.Length - 1; i >= 0; i--) {
            var sg = spawnableWeapons[i];
            var weaponPickUp = sg.SpawnableTransform.GetComponent<WeaponPickUp>();
            if (!(weaponPickUp)) {
                continue;
            }
            
            if (staves) {
                if (!(weaponPickUp.ProjectileWeapon)) {
                    continue;
                }
            }
            else {
                if (weaponPickUp.ProjectileWeapon) {
                    continue;
                }
            }
            
            if (includedWeapons == null) {
                classFilteredSpawnableWeapons.Add(sg);
            }
            else if (includedWeapons.Contains(sg.GetName())) {
                classFilteredSpawnableWeapons.Add(sg);
            }
        }
    }
    
    /// <summary>
    /// Linear search by exact GetName match. It returns the first hit, or null when nothing
    /// matches; GetSpawnableWeapon does the same over the weapon array.
    /// </summary>
    public static MazeSpawnableGameObject GetSpawnableLoot(string baseName) {
        foreach (var a in Instance.spawnableLoot) {
            if (a.GetName() == baseName) {
                return a;
            }
        }

        return null;
    }

    public static MazeSpawnableGameObject GetSpawnableWeapon(string baseName) {
        foreach (var a in Instance.spawnableWeapons) {
            if (a.GetName() == baseName) {
                return a;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns null instead of instantiating when no controller instance exists.
    /// </summary>
    public static VLB.VolumetricLightBeamSD SpawnHighlight(Transform spawn) {
        return Instance ? Instance.DoSpawnHighlight(spawn) : null;
    }

    /// <summary>
    /// The beam is rotated -90 degrees about X and parented to spawn while keeping its world
    /// position, so it follows that transform and is destroyed with it.
    /// </summary>
    private VLB.VolumetricLightBeamSD DoSpawnHighlight(Transform spawn) {
        var volumetricLightBeamSD = Instantiate(itemHighlight, spawn.position, Quaternion.Euler(-90, 0, 0));
        volumetricLightBeamSD.transform.SetParent(spawn);
        return volumetricLightBeamSD;
    }

    /// <summary>
    /// Waits one frame before turning on the pickup's highlight. The check after the yield skips a
    /// pickup that was destroyed during that frame.
    /// </summary>
    private static IEnumerator DelayedShowHighlight(WeaponPickUp pickUp) {
        yield return null;
        if (pickUp) {
            pickUp.ShowItemHighlight(true);
        }
    }

    #endregion

    #region Serialized Fields

    /// <summary>
    /// Inspector-assigned pools. The name lookups, the unfiltered draws and the class filters all
    /// read these arrays.
    /// </summary>
    [SerializeField] private MazeSpawnableGameObject[] spawnableLoot;

    [SerializeField] private MazeSpawnableGameObject[] spawnableWeapons;

    /// <summary>
    /// Prefab cloned by DoSpawnHighlight.
    /// </summary>
    [SerializeField] private VLB.VolumetricLightBeamSD itemHighlight;

    #endregion

    /// <summary>
    /// Built once by the ProcessAwake delegate. Draws made without an ItemBaseName use these lists
    /// instead of the full arrays.
    /// </summary>
    private List<MazeSpawnableGameObject> classFilteredSpawnableLoot = new List<MazeSpawnableGameObject>();

    private List<MazeSpawnableGameObject> classFilteredSpawnableWeapons = new List<MazeSpawnableGameObject>();

    /// <summary>
    /// Prefab cloned by SpawnDropChest when the chest outcome is rolled.
    /// </summary>
    [SerializeField] private DropChest dropChestPrefab;

    /// <summary>
    /// Returns the spawned transform for equipment, weapons and drop chests. It returns null for
    /// essence, for a zero total weight, or when nothing could be spawned.
    /// </summary>
    public static UnityEngine.Transform SpawnLoot(Transform containerTransform, LootSpawnOptions lootSpawnOptions) {
        return Instance ? Instance.DoSpawnLoot(containerTransform, lootSpawnOptions) : null;
    }

    private UnityEngine.Transform DoSpawnLoot(Transform containerTransform, LootSpawnOptions lootSpawnOptions) {
        var equipmentSpawnWeight = lootSpawnOptions.EquipmentSpawnWeight;
        var weaponSpawnWeight = lootSpawnOptions.WeaponSpawnWeight;
        var essenceSpawnWeight = lootSpawnOptions.EssenceSpawnWeight;
        var dropChestSpawnWeight = lootSpawnOptions.DropChestSpawnWeight;

        // Each weight claims a slice of one roll, tested in order. Example: essence 3, chest 0,
        // equipment 2, weapon 1 gives a total of 6. A roll of 4.5 leaves 1.5 after essence, 1.5
        // after chest and -0.5 after equipment, so equipment wins. A roll of 5.5 only reaches -0.5
        // after weapons.
        float totalWeight = equipmentSpawnWeight + weaponSpawnWeight + essenceSpawnWeight + dropChestSpawnWeight;

        // A zero total leaves no outcome to choose, so nothing spawns.
        if (totalWeight == 0) {
            return null;
        }

        // mazeSpawnableGameObjects is a shared scratch list; clearing it keeps candidates from an
        // earlier call out of this draw.
        mazeSpawnableGameObjects.Clear();

        Vector3 position;

        // Camera-relative spawns sit just in front of the player. The camera forward is flattened
        // onto the ground plane but not normalized, so the nudge is at most 0.1 units.
        if (lootSpawnOptions.UseCameraRelativePosition) {
            var camForward = PlayerLogic.Player.PlayerCam.transform.forward;
            var flatVector = new Vector3(camForward.x, 0, camForward.z);
            position = PlayerLogic.Player.OffsetPos + flatVector * 0.1f;
        }
        else {
            position = containerTransform.position;
        }

        // The same floor hit is reused for essence, chest and item placement. When hasFloor is
        // false, those branches do not use hit.
        var hasFloor = LayerUtility.GetFloorTrackingHit(position, out var hit);
        var toNextWeightVariable = Random.Range(0, totalWeight);

        //Method for spawning bonus coins
        toNextWeightVariable -= essenceSpawnWeight;
        // Essence outcome. Food goes 0.1 above the container when UseTransformPosition is set,
        // otherwise 0.25 above the floor hit, and with neither nothing spawns. Null is returned in
        // every case, so callers get no transform for essence.
        if (toNextWeightVariable <= 0) {
            if (lootSpawnOptions.UseTransformPosition) {
                FoodController.SpawnFood(containerTransform.position + Vector3.up * 0.1f, lootSpawnOptions.EssenceValue,
                    null,
                    lootSpawnOptions.GuaranteeEssence, false);
            }
            else if (hasFloor) {
                FoodController.SpawnFood(hit.point + Vector3.up * 0.25f, lootSpawnOptions.EssenceValue,
                    null,
                    lootSpawnOptions.GuaranteeEssence, false);
            }

            return null;
        }

        //Method for spawning covetous chests
        toNextWeightVariable -= dropChestSpawnWeight;
        // The chest needs a floor hit and player essence above zero. Otherwise the roll is still
        // used up and nothing spawns, with no fallback to items.
        if (toNextWeightVariable <= 0) {
            if (hasFloor && PlayerLogic.PlayerInventory.Essence > 0) {
                var offsetVector = Vector3.up * 0.01f;
                return SpawnDropChest(hit.point + offsetVector, hit.normal, lootSpawnOptions.DropChestSpawnStyle)
                    .transform;
            }
            else {
                return null;
            }
        }

        //Method for spawning loot
        toNextWeightVariable -= equipmentSpawnWeight;

        // A requested ItemBaseName forces the class to Struggler. That bypasses the Monk and
        // Hoarder rules and searches the full arrays for that name.
        var hasMazeableItem = !string.IsNullOrEmpty(lootSpawnOptions.ItemBaseName);

        var playerClass = hasMazeableItem
            ? PlayerClassData.PlayerClassType.Struggler
            : Global.PlayerClass.MyType;

        var isMonkClass = playerClass == PlayerClassData.PlayerClassType.Monk;

        // Drawn on every call: 2% for Monk, 4% otherwise. For Monk it lets the roll decide instead
        // of forcing equipment, and it opens the full weapon array; for other classes it only
        // switches the weapon draw to the full array.
        var hasLuckyMonkingStaff =
            MathFormulas.ZeroToOne < (isMonkClass ? 0.02f : 0.04f);

        var addedEquipment = false;

        //This case checks both equipment
        if ((toNextWeightVariable <= 0 || (isMonkClass && !hasLuckyMonkingStaff))) {
            if (playerClass != PlayerClassData.PlayerClassType.Hoarder) {
                IEnumerable<MazeSpawnable> list = hasMazeableItem ? SpawnableLoot : (IEnumerable<MazeSpawnable>) classFilteredSpawnableLoot;
                MazeSpawnable.AddSpawnableToList(list, mazeSpawnableGameObjects);
                addedEquipment = true;
            }
        }

        //This case checks weapons
        toNextWeightVariable -= weaponSpawnWeight;
        // Runs only when no equipment was added. The roll is already at or below zero after
        // equipment, so a Hoarder who landed on equipment gets a weapon instead, as long as
        // weaponSpawnWeight is not negative.
        if (!addedEquipment && toNextWeightVariable <= 0) {
            IEnumerable<MazeSpawnable> list = hasMazeableItem || hasLuckyMonkingStaff ? SpawnableWeapons : (IEnumerable<MazeSpawnable>) classFilteredSpawnableWeapons;
            MazeSpawnable.AddSpawnableToList(list, mazeSpawnableGameObjects);
        }

        // If neither branch added candidates, nothing spawns.
        if (mazeSpawnableGameObjects.Count < 1) {
            return null;
        }

        return SpawnMazeSpawnableLoot(lootSpawnOptions, containerTransform, hasFloor, hit);
    }

    /// <summary>
    /// Places, orients and instantiates one entry from mazeSpawnableGameObjects, which DoSpawnLoot
    /// must fill first, then routes the clone to ProcessEquipment or ProcessWeapon.
    /// </summary>
    private UnityEngine.Transform SpawnMazeSpawnableLoot(LootSpawnOptions lootSpawnOptions, Transform containerTransform,
        bool hasFloor, RaycastHit floorHit) {
        var position = Vector3.zero;
        // The up axis is the container's up when UseTransformForward is set, else the floor
        // normal, else world up. SpawnOffset moves the item along that axis; for example, an
        // offset of 0.5 on flat ground lifts it 0.5 units.
        var up = lootSpawnOptions.UseTransformForward ? containerTransform.up : (hasFloor ? floorHit.normal : Vector3.up);
        var upV = up * lootSpawnOptions.SpawnOffset;

        // With neither UseTransformPosition nor a floor hit, position stays at Vector3.zero, the
        // world origin.
        if (lootSpawnOptions.UseTransformPosition) {
            position = containerTransform.position + upV;
        }
        else if (hasFloor) {
            position = floorHit.point + upV;
        }

        MazeSpawnableGameObject toSpawn = null;

        // Without a name the pick goes to MazeSpawnable.GetRandomSpawnable. With a name the loop
        // does not break, so the last candidate with that exact name wins.
        if (string.IsNullOrEmpty(lootSpawnOptions.ItemBaseName)) {
            toSpawn = MazeSpawnable.GetRandomSpawnable(mazeSpawnableGameObjects) as MazeSpawnableGameObject;
        }
        else {
            foreach (var a in mazeSpawnableGameObjects) {
                if (a.GetName() == lootSpawnOptions.ItemBaseName) {
                    toSpawn = a as MazeSpawnableGameObject;
                }
            }
        }

        // Reached when no candidate matched the name, or when the pick was not a
        // MazeSpawnableGameObject and the as-cast gave null.
        if (toSpawn == null) {
            Debug.LogError("Couldn't spawn loot!");
            return null;
        }

        Vector3 lookForward;

        // The item faces the player across the horizontal plane unless UseTransformForward asks
        // for the container's facing. Zeroing y stops it tilting toward the player's height.
        if (lootSpawnOptions.UseTransformForward) {
            lookForward = containerTransform.forward;
        }
        else {
            lookForward = PlayerLogic.Player.Transform.position - containerTransform.position;
        }

        lookForward.y = 0;

        Quaternion rotation;
        // A zero vector, such as a player straight above the container, gives LookRotation no
        // direction. In that case the container's yaw is used, just as when UseTransformYRotation
        // is set.
        if (lookForward == Vector3.zero || lootSpawnOptions.UseTransformYRotation) {
            rotation = Quaternion.Euler(0, containerTransform.eulerAngles.y, 0);
        }
        else {
            rotation = Quaternion.LookRotation(lookForward, up);
        }

        // Clones go under TempObjects.ActiveParent and are registered with the player's room
        // culling.
        var spawnTransform =
            Instantiate(toSpawn.SpawnableTransform, position, rotation, TempObjects.ActiveParent);
        PlayerLogic.Player.AddToRoomCulling(spawnTransform.gameObject);

        // Only the Weapon type is treated as a weapon; every other type is handled as equipment.
        return toSpawn.GameObjectType != MazeSpawnableGameObject.ObjectType.Weapon
            ? ProcessEquipment(spawnTransform, lootSpawnOptions)
            : ProcessWeapon(spawnTransform, lootSpawnOptions);
    }

    /// <summary>
    /// Expects the prefab to carry an Equipment component. RarityOverride is written only when the
    /// nullable override has a value; otherwise the component keeps whatever it already held.
    /// </summary>
    private UnityEngine.Transform ProcessEquipment(Transform spawn, LootSpawnOptions lootSpawnOptions) {
        var position = spawn.position;
        var equipment = spawn.GetComponent<Equipment>();
        equipment.LevelBonus = lootSpawnOptions.LevelBonus;

        if (lootSpawnOptions.ItemRarityOverride != null) {
            equipment.RarityOverride = lootSpawnOptions.ItemRarityOverride.Value;
        }

        if (lootSpawnOptions.PlayCraftingFx) {
            EffectsReferences.PortalPlayerEffectsPlayer.PlayEffect(position);
            SoundBridge.Hooks.PortalSfx.Play(position);
        }

        return spawn;
    }

    /// <summary>
    /// Applies the level bonus and optional rarity as ProcessEquipment does, then queues the
    /// highlight, adds the resting tilt and resets the local scale to InitialScale.
    /// </summary>
    private UnityEngine.Transform ProcessWeapon(Transform spawn, LootSpawnOptions lootSpawnOptions) {
        var weaponPickUp = spawn.GetComponent<WeaponPickUp>();
        weaponPickUp.LevelBonus = lootSpawnOptions.LevelBonus;

        if (lootSpawnOptions.ItemRarityOverride != null) {
            weaponPickUp.RarityOverride = lootSpawnOptions.ItemRarityOverride.Value;
        }

        if (!lootSpawnOptions.DoNotHighlightOnSpawn) {
            // The coroutine runs on this controller, so it stops if the controller's object is
            // disabled or destroyed before the next frame.
            StartCoroutine(DelayedShowHighlight(weaponPickUp));
        }

        var spawnTransform = weaponPickUp.transform;
        var position = spawnTransform.position;
        // Multiplying on the right applies the resting tilt in the pickup's local space, after the
        // facing rotation from SpawnMazeSpawnableLoot.
        spawnTransform.rotation *= WeaponPickUp.FloorRestingRotation;

        if (lootSpawnOptions.PlayCraftingFx) {
            EffectsReferences.PortalPlayerEffectsPlayer.PlayEffect(position);
            SoundBridge.Hooks.PortalSfx.Play(position);
        }
        
        
        spawnTransform.localScale = weaponPickUp.InitialScale;

        return spawn;
    }

    /// <summary>
    /// Scratch candidates for one DoSpawnLoot call. The list is cleared at the start of that call
    /// and read by SpawnMazeSpawnableLoot.
    /// </summary>
    private List<MazeSpawnable> mazeSpawnableGameObjects = new List<MazeSpawnable>();

    /// <summary>
    /// Places the chest and initializes it with the spawn style. It then turns the chest to face
    /// the player horizontally, with its up axis along the floor normal.
    /// </summary>
    private DropChest SpawnDropChest(Vector3 pos, Vector3 normal, DropChest.DropChestSpawnStyle spawnStyle) {
        var dropChest = Instantiate(dropChestPrefab, pos, Quaternion.identity, TempObjects.ActiveParent);
        PlayerLogic.Player.AddToRoomCulling(dropChest.gameObject);
        dropChest.Initialize(spawnStyle);
        var lookAtMe = PlayerLogic.Player.Transform.position - dropChest.transform.position;
        lookAtMe.y = 0;
        dropChest.transform.rotation = Quaternion.LookRotation(lookAtMe, normal);
        return dropChest;
    }
}
