using System.Collections.Generic;
using System.Reflection;
using HitDetection;
using PlayerActionLogic;
using PlayerLogic;
using SpecialAbilities;
using UnityEngine;

/// <summary>
/// Combat's part of the player prefab: the combo assets PlayerCombos holds, the IK animator's
/// clip events, a melee weapon with a hitbox, and the class's ability with its prefab.
/// </summary>
public static partial class PlayerRig
{
    public static readonly string[] ComboNames =
    {
        "KickThrust", "BashSwing", "WhirlwindSwing", "Hurricane", "Tempest", "WhirlingDervish", "HeavyMetal",
        "HalfMoon", "SinnersReprieve", "DoubleStrike", "GodHand", "EyeOfTheStorm", "Spellweave", "FullMoon"
    };

    /// <summary>
    /// The combo asset fields of PlayerCombos and the potion models in the hands, as the prefab
    /// holds them (read only on use).
    /// </summary>
    public static void Combat(Player player)
    {
        var potions = Host.Get<PotionModelData>(player.GetComponent<PlayerActionController>(), "potionModelData");
        GameObject hands = IKAnimator(player).gameObject;
        potions.HealthFlaskRoot = Host.Child(hands, "HealthFlask");
        potions.HealthFlaskFill = Host.Child(potions.HealthFlaskRoot, "Fill");
        potions.WizardOilRoot = Host.Child(hands, "WizardOil");
        potions.WizardOilFill = Host.Child(potions.WizardOilRoot, "Fill");
        potions.HealthFlaskRoot.SetActive(false);
        potions.WizardOilRoot.SetActive(false);
        var combos = player.GetComponent<PlayerCombos>();
        foreach (string name in ComboNames)
        {
            Host.Set(combos, char.ToLower(name[0]) + name.Substring(1), Combo(name));
        }
    }

    public static PlayerComboData Combo(string name) => Resources.Load<PlayerComboData>("PlayerComboData/" + name);

    public static Animator IKAnimator(Player player) => Host.Get<Animator>(player.GetComponent<PlayerActionController>(), "ikAnimator");

    /// <summary>
    /// An animation event of the IK clips, called as the clip would call it on the IK animator's object.
    /// </summary>
    public static void ClipEvent(Player player, string method, string eventName)
    {
        GameObject ik = IKAnimator(player).gameObject;
        var events = ik.GetComponent<IKAnimationEvents>() ?? ik.AddComponent<IKAnimationEvents>();
        typeof(IKAnimationEvents).GetMethod(method).Invoke(events, new object[] { eventName });
    }

    /// <summary>
    /// The clip's end: the animator goes back to Idle through its exit transition.
    /// </summary>
    public static void EndClip(Player player)
    {
        IKAnimator(player).Play("Idle");
        Engine.Step();
    }

    /// <summary>
    /// A melee weapon prefab whose main hand holds a hitbox (kinematic body, box collider).
    /// </summary>
    public static WeaponPickUp Sword(string name, int damage, WeaponPickUp.WeaponAttackType attackType = default)
    {
        WeaponPickUp weapon = WeaponPrefab(name);
        GameObject blade = Host.Child(weapon.gameObject, "Blade", typeof(Rigidbody), typeof(BoxCollider), typeof(MeshRenderer));
        blade.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
        WeaponContent content = weapon.WeaponContentMainHand;
        content.WeaponTransform = blade.transform;
        content.MeshRenderer = blade.GetComponent<MeshRenderer>();
        content.weaponHitbox = Host.Add<Hitbox>(blade, ("myColliders", new List<Collider> { blade.GetComponent<BoxCollider>() }));
        content.HitData.Damage = damage;
        weapon.DurabilityStats.TotalDurability = 100;
        Host.Set(weapon, "attackType", attackType);
        Host.Set(weapon, "swingSfx", ScriptableObject.CreateInstance<SfxGroup>());
        Host.Prepare(weapon.gameObject);
        return weapon;
    }

    /// <summary>
    /// The class's ability: its data asset, with a prefab of the ability's type whose art fields are
    /// blank objects (audio sources, effect objects, hitboxes) as the prefab would hold them.
    /// </summary>
    public static SpecialAbilityData Ability(string name)
    {
        var data = Resources.Load<SpecialAbilityData>("SpecialAbilityData/" + name);
        System.Type type = typeof(SpecialAbility).Assembly.GetType("SpecialAbilities." + name);
        data.Prefab = (SpecialAbility)Host.Prefab(name, go =>
        {
            Component ability = go.AddComponent(type);
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                object value = null;
                if (field.FieldType == typeof(AudioSource))
                {
                    var source = go.GetComponent<AudioSource>() ?? go.AddComponent<AudioSource>();
                    source.clip = new AudioClip { length = 5f };
                    value = source;
                }
                else if (field.FieldType == typeof(GameObject))
                {
                    value = Host.Child(go, field.Name);
                }
                else if (field.FieldType == typeof(Hitbox))
                {
                    GameObject box = Host.Child(go, field.Name, typeof(Rigidbody), typeof(BoxCollider));
                    value = Host.Add<Hitbox>(box, ("myColliders", new List<Collider> { box.GetComponent<BoxCollider>() }));
                }
                else if (field.FieldType == typeof(SpecialProjectiles.SpiritDrill))
                {
                    GameObject drill = Host.Child(go, field.Name, typeof(Rigidbody), typeof(BoxCollider));
                    Hitbox hitbox = Host.Add<Hitbox>(drill, ("myColliders", new List<Collider> { drill.GetComponent<BoxCollider>() }));
                    value = Host.Add<SpecialProjectiles.SpiritDrill>(drill, ("DrillHitboxes", new[] { hitbox }));
                }
                if (value != null)
                {
                    field.SetValue(ability, value);
                }
            }
        }).GetComponent(type);
        Global.PlayerClass.SpecialAbility = data;
        return data;
    }

    /// <summary>
    /// A HUD object of type T with its serialized art fields filled as its saved scene holds them:
    /// a child with the field's component (Image, TextMeshProUGUI, ...), a child object, or an empty array.
    /// </summary>
    public static T Hud<T>(params (string, object)[] fields) where T : Component
    {
        return Host.Build(typeof(T).Name, go =>
        {
            T hud = go.AddComponent<T>();
            for (System.Type t = typeof(T); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField)) || field.GetValue(hud) != null)
                    {
                        continue;
                    }
                    if (field.FieldType == typeof(GameObject))
                    {
                        field.SetValue(hud, Host.Child(go, field.Name));
                    }
                    else if (typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract)
                    {
                        GameObject child = Host.Child(Host.Child(go, field.Name + "Parent"), field.Name);
                        field.SetValue(hud, child.GetComponent(field.FieldType) ?? child.AddComponent(field.FieldType));
                    }
                    else if (field.FieldType.IsArray)
                    {
                        field.SetValue(hud, System.Array.CreateInstance(field.FieldType.GetElementType(), 0));
                    }
                }
            }
            foreach ((string field, object value) in fields)
            {
                Host.Set(hud, field, value);
            }
        }).GetComponent<T>();
    }

    /// <summary>
    /// The player's side weapons: the gauntlets' fists (claws: their objects and extension
    /// colliders) and the boots' leg (guillotine), unequipped until their equipment is worn.
    /// </summary>
    public static void SideWeapons(Player player)
    {
        Host.Build("LegWeapon", go =>
        {
            Host.Add<SideWeaponLogic.LegWeaponController>(go,
                ("legExtensionCollider", Host.Child(go, "LegExtension", typeof(BoxCollider)).GetComponent<BoxCollider>()),
                ("guillotineGameObject", Host.Child(go, "Guillotine")),
                ("hitSfx", ScriptableObject.CreateInstance<SfxGroup>()));
        }, player.transform);
        Host.Build("FistWeapon", go =>
        {
            var claws = new SideWeaponLogic.FistWeaponData
            {
                GameObjects = new[] { Host.Child(go, "Claws") },
                LeftExtensionCollider = Host.Child(go, "LeftClaw", typeof(BoxCollider)).GetComponent<BoxCollider>(),
                RightExtensionCollider = Host.Child(go, "RightClaw", typeof(BoxCollider)).GetComponent<BoxCollider>(),
                Damage = 20
            };
            Host.Add<SideWeaponLogic.FistWeaponController>(go, ("clawsWeaponData", claws),
                ("caestusWeaponData", new SideWeaponLogic.FistWeaponData()), ("hitSfx", ScriptableObject.CreateInstance<SfxGroup>()));
        }, player.transform);
    }

    /// <summary>
    /// A projectile prefab: body, sphere collider, its Hitbox and the Projectile with the given damage.
    /// </summary>
    public static Projectile ProjectilePrefab(string name, int damage)
    {
        return Host.Prefab(name, go =>
        {
            var body = go.AddComponent<Rigidbody>();
            body.isKinematic = true;
            var sphere = go.AddComponent<SphereCollider>();
            Host.Add<Hitbox>(go, ("myColliders", new List<Collider> { sphere }));
            HitData hitData = HitData.Default;
            hitData.Damage = damage;
            Host.Add<Projectile>(go, ("HitData", hitData), ("projectileCollider", sphere), ("componentsToDisable", new Behaviour[0]),
                ("gameObjectsToDisable", new GameObject[0]), ("hitSfx", ScriptableObject.CreateInstance<SfxGroup>()));
        }).GetComponent<Projectile>();
    }

    /// <summary>
    /// A staff: the melee weapon with a ProjectileWeapon child firing the given projectile, one
    /// durability point a cast.
    /// </summary>
    public static WeaponPickUp Staff(string name, ProjectileBase projectile, bool useActiveFrames = false)
    {
        WeaponPickUp staff = Sword(name, 5);
        staff.DurabilityStats.DurabilityCostUseMinMax = new Vector2Int(1, 1);
        GameObject caster = Host.Child(staff.gameObject, "Caster");
        Host.Set(staff, "projectileWeapon", Host.Add<ProjectileWeapon>(caster, ("projectileBase", projectile), ("useActiveFrames", useActiveFrames)));
        Host.Prepare(staff.gameObject);
        return staff;
    }

    /// <summary>
    /// A legendary item whose one allowed perk is the given one, rolled as it drops and worn.
    /// </summary>
    public static Equipment Wear(PerkDataEquip.EquipPerkType perk, Equipment.EquipmentType type = Equipment.EquipmentType.Armor)
    {
        var item = Object.Instantiate(Tests.Rooms.RoomsRig.EquipmentPrefab(perk.ToString(), type, perk)).GetComponent<Equipment>();
        item.RarityOverride = ItemStats.ItemRarity.Legendary;
        Engine.Step();
        Player.PlayerInventory.Equip(item, false);
        return item;
    }

    /// <summary>
    /// The level's ProcController with its parry hitboxes, the fireball, explosion and blood orb projectiles, the ice that
    /// freezes and Sin Ward's blood cross.
    /// </summary>
    public static ProcController Procs()
    {
        return Host.Build("ProcController", go =>
        {
            Hitbox Box(string n)
            {
                GameObject box = Host.Child(go, n, typeof(Rigidbody), typeof(BoxCollider));
                return Host.Add<Hitbox>(box, ("myColliders", new List<Collider> { box.GetComponent<BoxCollider>() }));
            }
            Host.Add<ProcController>(go, ("parryStunHitbox", Box("ParryStun")), ("parryExplosionHitbox", Box("ParryExplosion")),
                ("fireballProjectile", ProjectilePrefab("Fireball", 20)), ("explosionProjectile", ProjectilePrefab("Explosion", 20)), ("bloodOrbProjectile", ProjectilePrefab("BloodOrb", 20)),
                ("freezeEffectsPlayer", Host.Add<EffectsPlayer>(go, ("particleEffect",
                    Host.Prefab("Ice", ice =>
                    {
                        ice.AddComponent<ParticleSystem>();
                        var timer = Host.Add<TimedActivation>(ice, ("ObjectsToActivate", new GameObject[0]), ("ObjectsToDeactivate", new GameObject[0]));
                        Host.Add<EnemyLogic.EnemyFreeze>(ice, ("TimedActivation", timer));
                    }).GetComponent<ParticleSystem>()))),
                ("bloodCrossSinWardProjectile", Host.Prefab("SinWard", cross =>
                {
                    HitData hitData = HitData.Default;
                    hitData.Damage = 10;
                    Host.Add<SpecialProjectiles.BloodCross>(cross, ("hitboxes", new[] { Hitbox(cross, "Cross") }), ("HitData", hitData));
                }).GetComponent<SpecialProjectiles.BloodCross>()));
        }).GetComponent<ProcController>();
    }
}
