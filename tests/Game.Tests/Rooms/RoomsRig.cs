/*
 * Builds the level scene's objects in code, so room, loot and pickup tests run without the scene.
 * World builds Global, a session, the player and the level singletons, then plays a frame.
 * Singletons adds each singleton only when it is missing, filling its serialized fields by
 * reflection, and adds a new TempObjects on every call. Room builds a tile with plate modules, an
 * enemy spawner and an entrance doorway with its door. Loot replaces any existing LootController
 * with one holding the given tables. Spawnable builds every MazeSpawnable here with probability 1.
 */
using System.Collections.Generic;
using System.Reflection;
using HitDetection;
using PlayerLogic;
using UnityEngine;

namespace Tests.Rooms
{
    /// <summary>
    /// The level scene's pieces that rooms, loot and pickups call, as the scene and prefabs hold
    /// them (no art: blank placeholders).
    /// </summary>
    public static class RoomsRig
    {
        /// <summary>
        /// A floor-plate module (group, module, its hidden plate) at the given place in a room.
        /// </summary>
        public static void PlateModule(GameObject room, int index, Vector3 position)
        {
            // Group, then module, then plate: each parented under the one before, with the group
            // placed in the room.
            GameObject group = Host.Child(room, "Group" + index);
            group.transform.localPosition = position;
            GameObject module = Host.Child(group, "Module", typeof(Module));
            GameObject plate = Host.Child(module, "FloorPlate", typeof(Animator), typeof(BoxCollider));
            plate.GetComponent<BoxCollider>().isTrigger = true;
            // The plate's trigger is 0.5 by 0.5 across and 0.2 high.
            plate.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.2f, 0.5f);
            plate.GetComponent<Animator>().enabled = false;
            // EmissionLerp gets empty renderer arrays, so it has nothing to light.
            Host.Add<EmissionLerp>(plate, ("emissiveMaterials", new MeshRenderer[0]), ("emissiveMaterialsSkinned", new SkinnedMeshRenderer[0]));
            Host.Add<FloorPlate>(plate, ("NormalSymbol", Host.Child(plate, "Normal")), ("ObjectiveSymbol", Host.Child(plate, "Objective")));
            // The plate starts inactive. The module's DynamicSpawn holds it, and rooms are
            // expected to activate only the plates to be pressed.
            plate.SetActive(false);
            Host.Add<DynamicSpawn>(module, ("floorPlate", plate));
        }

        /// <summary>
        /// Global, a session, the level singletons and the player; one frame played.
        /// </summary>
        public static PlayerLogic.Player World()
        {
            // Global and the session come before the player, and the singletons after. The final
            // step lets their start-up run before the caller uses the player.
            GameRig.Global();
            GameRig.Session();
            PlayerLogic.Player player = PlayerRig.Build();
            Singletons();
            Engine.Step();
            return player;
        }

        public static void Singletons()
        {
            // Each singleton is built only if missing, so repeated calls keep the existing one.
            if (!SoundBridge.Exists)
            {
                Host.Build("SoundBridge", go =>
                {
                    var bridge = go.AddComponent<SoundBridge>();
                    // Every public field of type SfxGroup gets an SfxGroup named after the field.
                    // Fields of other types are left alone.
                    foreach (FieldInfo field in typeof(SoundBridge).GetFields())
                    {
                        if (field.FieldType == typeof(SfxGroup))
                        {
                            field.SetValue(bridge, Sfx(field.Name));
                        }
                    }
                });
            }
            if (!EffectsReferences.Exists)
            {
                Host.Build("EffectsReferences", go =>
                {
                    var effects = go.AddComponent<EffectsReferences>();
                    // Only non-public instance fields are scanned. Each EffectsPlayer field gets
                    // its own child object and a particle prefab named after the field.
                    foreach (FieldInfo field in typeof(EffectsReferences).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
                    {
                        if (field.FieldType == typeof(EffectsPlayer))
                        {
                            ParticleSystem particles = Host.Prefab(field.Name + "Particles", p => p.AddComponent<ParticleSystem>()).GetComponent<ParticleSystem>();
                            field.SetValue(effects, Host.Add<EffectsPlayer>(Host.Child(go, field.Name), ("particleEffect", particles)));
                        }
                    }
                });
            }
            if (!LayerUtility.Exists)
            {
                // Each mask holds the single bit of its layer: layer 8 would give 1 << 8 = 256.
                Host.Build("LayerUtility", go => Host.Add<LayerUtility>(go,
                    ("interactiveLayerMask", (LayerMask)(1 << LayerUtility.InteractiveLayer)),
                    ("floorLayerMask", (LayerMask)(1 << LayerMask.NameToLayer("Floor"))),
                    ("wallLayerMask", (LayerMask)(1 << LayerUtility.WallLayer)),
                    ("enemyLayerMask", (LayerMask)(1 << LayerUtility.EnemyLayer))));
            }
            if (!UI.CurrencyUI.Exists)
            {
                Host.Build("CurrencyUI", go => Host.Add<UI.CurrencyUI>(go,
                    ("essenceText", Host.Child(go, "Essence", typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>()),
                    ("essenceFloatingText", Host.Child(go, "Floating", typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>()),
                    ("sinTokenText", Host.Child(go, "SinTokens", typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>()),
                    ("sinTokenRoot", Host.Child(go, "SinTokenRoot"))));
            }
            if (!UI.KillCountUI.Exists)
            {
                Host.Build("KillCountUI", go => Host.Add<UI.KillCountUI>(go,
                    ("killCountText", Host.Child(go, "Text", typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>()),
                    ("rootObject", Host.Child(go, "Root"))));
            }
            if (!FoodController.Exists)
            {
                Host.Build("FoodController", go =>
                {
                    var essences = new List<MazeSpawnableEssence>();
                    // One essence spawnable for every ResourceType value, each with a pickup
                    // prefab of that type.
                    foreach (ResourceType type in System.Enum.GetValues(typeof(ResourceType)))
                    {
                        essences.Add(Spawnable<MazeSpawnableEssence>(("food", FoodPrefab(type)), ("resourceType", type)));
                    }
                    // Each call makes a new RectTransform child, so every essence kind has its own
                    // UI target.
                    RectTransform Target(string name) => Host.Child(go, name, typeof(RectTransform)).GetComponent<RectTransform>();
                    Host.Add<FoodController>(go, ("mazeSpawnableEssences", essences),
                        ("goldEssenceUITarget", Target("Gold")), ("vitalEssenceUITarget", Target("Vital")),
                        ("magicEssenceUITarget", Target("Magic")), ("sinfulEssenceUITarget", Target("Sinful")));
                });
            }
            // Unlike the singletons above, TempObjects is not checked, so each call adds another.
            Host.Build("TempObjects", go => go.AddComponent<TempObjects>());
        }

        /// <summary>
        /// A pickup: collected as soon as the player sees it (no input, no prompt).
        /// </summary>
        public static Food FoodPrefab(ResourceType type)
        {
            // On the interactive layer, needing no input and showing no prompt, so the pickup is
            // collected as soon as the player sees it.
            return Host.Prefab(type + "Food", go =>
            {
                go.layer = LayerUtility.InteractiveLayer;
                go.AddComponent<SphereCollider>();
                Host.Add<Interactive>(go, ("interactiveType", Interactive.InteractiveType.Food), ("requiresInput", false), ("hasPrompt", false));
                Host.Add<Food>(go, ("resourceType", type));
            }).GetComponent<Food>();
        }

        public static SfxGroup Sfx(string name)
        {
            var group = ScriptableObject.CreateInstance<SfxGroup>();
            group.name = name;
            Host.Set(group, "sfxOptions", new[] { new SfxOption() });
            return group;
        }

        public static T Spawnable<T>(params (string field, object value)[] fields) where T : MazeSpawnable, new()
        {
            var spawnable = new T();
            // Probability is set before the given fields, so a field list that names probability
            // overrides the 1.
            Host.Set(spawnable, "probability", 1f);
            foreach ((string field, object value) in fields)
            {
                Host.Set(spawnable, field, value);
            }
            return spawnable;
        }

        /// <summary>
        /// An equipment prefab (an interactive collider, its durability and allowed perks).
        /// </summary>
        public static GameObject EquipmentPrefab(string name, Equipment.EquipmentType type, params PerkDataEquip.EquipPerkType[] perks)
        {
            // Each listed perk becomes one allowed-perk entry. Passing no perks leaves the list
            // empty.
            var allowed = new List<MazeSpawnableItemPerk>();
            foreach (PerkDataEquip.EquipPerkType perk in perks)
            {
                allowed.Add(Spawnable<MazeSpawnableItemPerk>(("equipPerkType", perk)));
            }
            return Host.Prefab(name, go =>
            {
                // Uses the layer named Interactive, whereas FoodPrefab and WeaponPrefab use
                // LayerUtility.InteractiveLayer.
                go.layer = LayerMask.NameToLayer("Interactive");
                go.AddComponent<BoxCollider>();
                Host.Add<Interactive>(go, ("interactiveType", Interactive.InteractiveType.Equipment));
                Host.Add<Equipment>(go,
                    ("equipmentType", type),
                    ("durabilityStats", new DurabilityStats { TotalDurability = 100 }),
                    ("allowedPerks", allowed));
            });
        }

        /// <summary>
        /// A weapon prefab: an interactive collider, its main hand content with the given damage,
        /// and the pose it lies in on a corpse or rack.
        /// </summary>
        public static GameObject WeaponPrefab(string name, int damage)
        {
            HitData hitData = HitData.Default;
            // Starts from HitData.Default with only Damage replaced, and is used for the main
            // hand.
            hitData.Damage = damage;
            return Host.Prefab(name, go =>
            {
                go.layer = LayerUtility.InteractiveLayer;
                go.AddComponent<BoxCollider>();
                Host.Add<Interactive>(go, ("interactiveType", Interactive.InteractiveType.Weapon));
                Transform corpse = Host.Child(go, "CorpseReference").transform;
                // CorpseReference sits 0.1 above the weapon's origin, the offset
                // WeaponSpawnerLaysItsWeaponAtTheCorpsePose expects.
                corpse.localPosition = new Vector3(0f, 0.1f, 0f);
                Host.Add<WeaponPickUp>(go,
                    ("BaseName", name),
                    ("corpseReference", corpse),
                    ("durabilityStats", new DurabilityStats { TotalDurability = 100 }),
                    ("allowedPerks", new List<MazeSpawnableItemPerk>()),
                    ("weaponContentMainHand", new WeaponContent { HitData = hitData }),
                    ("weaponContentOffHand", new WeaponContent()));
            });
        }

        /// <summary>
        /// The loot controller with its tables: equipment, weapons, the item highlight and the drop chest.
        /// </summary>
        public static LootController Loot(GameObject[] equipment, GameObject[] weapons, DropChest dropChest = null)
        {
            // Wraps each prefab, in order, in a MazeSpawnableGameObject of the given type. An
            // empty array gives an empty table.
            MazeSpawnableGameObject[] Table(GameObject[] prefabs, MazeSpawnableGameObject.ObjectType type)
            {
                var table = new MazeSpawnableGameObject[prefabs.Length];
                for (int i = 0; i < prefabs.Length; i++)
                {
                    table[i] = Spawnable<MazeSpawnableGameObject>(("spawnableGameObject", prefabs[i]), ("objectType", type));
                }
                return table;
            }
            // The level scene's own tables replace the empty ones of the player's scene.
            LootController old = Object.FindObjectOfType<LootController>();
            if (old)
            {
                // DestroyImmediate removes the old controller at once, so it is gone before the
                // new one is built in the same frame.
                Object.DestroyImmediate(old.gameObject);
            }
            var highlight = Host.Prefab("ItemHighlight", go => go.AddComponent<VLB.VolumetricLightBeamSD>());
            return Host.Build("LootController", go => Host.Add<LootController>(go,
                ("spawnableLoot", Table(equipment, MazeSpawnableGameObject.ObjectType.Other)),
                ("spawnableWeapons", Table(weapons, MazeSpawnableGameObject.ObjectType.Weapon)),
                ("itemHighlight", highlight.GetComponent<VLB.VolumetricLightBeamSD>()),
                ("dropChestPrefab", dropChest))).GetComponent<LootController>();
        }
    
        /// <summary>
        /// The enemy prefab (EnemyRig's parts) that spawners clone.
        /// </summary>
        public static GameObject EnemyPrefab()
        {
            return EnemyRig.Prefab(null).gameObject;
        }

        /// <summary>
        /// A room tile as its prefab holds it: RoomEventHandler, module groups each with a
        /// DynamicSpawn offering a floor plate, an enemy spawner over one spawn point, and an
        /// entrance doorway with a door. Built at the given position with a 4x4 trigger volume.
        /// </summary>
        public static RoomEventHandler Room(int plates, GameObject enemyPrefab, bool spawnFloorPlates = true)
        {
            GameObject room = Host.Build("Room", go =>
            {
                var tile = go.AddComponent<DunGen.Tile>();
                tile.Placement.IsOnMainPath = true;
                var box = go.AddComponent<BoxCollider>();
                box.isTrigger = true;
                // The volume is 4 wide, 2 high and 4 deep about the room's origin, reaching 2
                // either side in x and z.
                box.size = new Vector3(4f, 2f, 4f);
                for (int i = 0; i < plates; i++)
                {
                    // Modules sit in a row at x = i - 1.5 and z = 1. Four plates give x = -1.5,
                    // -0.5, 0.5 and 1.5. Twelve plates run out to x = 9.5.
                    PlateModule(go, i, new Vector3(i - 1.5f, 0f, 1f));
                }
                GameObject spawnerObject = Host.Child(go, "EnemySpawner");
                // The spawn point sits at z = -1 under the room root, which the spawner is given
                // as spawnPointRoot.
                Host.Child(go, "SpawnPoint", typeof(SpawnPoint)).transform.localPosition = new Vector3(0f, 0f, -1f);
                var spawnable = new DepthSpawnable();
                Host.Set(spawnable, "prefab", enemyPrefab);
                // The only entry has weight 1, so every spawn uses this prefab. The prefab may be
                // null, as some callers pass.
                Host.Set(spawnable, "weight", 1f);
                Host.Add<EnemySpawner>(spawnerObject, ("spawnPointRoot", go.transform), ("enemySpawnables", new[] { spawnable }));
                GameObject doorway = Host.Child(go, "Entrance", typeof(DunGen.Doorway));
                // The doorway sits at z = -2, on the edge of the trigger volume.
                doorway.transform.localPosition = new Vector3(0f, 0f, -2f);
                Host.Add<Door>(Host.Child(doorway, "Door"));
                tile.Entrance = doorway.GetComponent<DunGen.Doorway>();
                // The tile and the doorway point at each other, and EntranceDoor follows
                // MyTile.Entrance to reach the door.
                tile.Entrance.Tile = tile;
                // spawnFloorPlates comes from the caller, and the arena tests pass false.
                Host.Add<RoomEventHandler>(go, ("spawnFloorPlates", spawnFloorPlates), ("rewardTrapRatio", 0.5f));
            });
            return room.GetComponent<RoomEventHandler>();
        }

        /// <summary>
        /// Relies on the door being a child of the entrance doorway, as Room builds it.
        /// </summary>
        public static Door EntranceDoor(RoomEventHandler room) => room.MyTile.Entrance.GetComponentInChildren<Door>();
    }
}
