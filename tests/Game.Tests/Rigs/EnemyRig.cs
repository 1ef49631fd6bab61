using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using EnemyLogic;
using EnemyLogic.Data;
using HitDetection;
using StatusLogic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The enemy prefab as its code asks for it: EnemyBehaviour with its tree's tasks, agent, animator
/// (starting in Awake), hit receiver over four body parts (torso, head, two legs, each a Hurtbox over
/// one HitReceiver), an attack HitboxActivator, an AttackWarning and a TargetReceiver.
/// </summary>
public static class EnemyRig
{
    public static readonly Vector3 BodyPartSize = new Vector3(0.2f, 0.2f, 0.2f);

    /// <summary>The level scene's part the enemies use: the temporary objects container.</summary>
    public static void Level()
    {
        Host.Build("TempObjects", go => go.AddComponent<TempObjects>());
    }

    /// <summary>Blood data with one blank effect prefab.</summary>
    public static BloodData Blood()
    {
        var blood = ScriptableObject.CreateInstance<BloodData>();
        Host.Set(blood, "bloodEffects", new[] { Host.Prefab("Blood", null) });
        return blood;
    }

    public static RuntimeAnimatorController Controller(string defaultState) =>
        new RuntimeAnimatorController { defaultState = defaultState };

    /// <summary>An attack option of the given range and weight, with no conditions or parts.</summary>
    public static AttackOption Attack(float range, float weight = 1f, params BodyPart[] parts)
    {
        var option = new AttackOption();
        Host.Set(option, "range", range);
        Host.Set(option, "weight", weight);
        Host.Set(option, "speed", 1f);
        Host.Set(option, "bodyParts", parts);
        Host.Set(option, "conditionals", new ConditionalBehaviour[0]);
        Host.Set(option, "playerPassthroughs", new PlayerPassthrough[0]);
        return option;
    }

    /// <summary>
    /// The enemy spawned from its prefab, as the spawners do (Awake has run; it stays disabled until
    /// a Player is tracked). The setup runs on the prefab's root to add or change serialized fields.
    /// </summary>
    public static EnemyBehaviour Build(Vector3 position, params Task[] tasks) => Build(position, null, tasks);

    public static EnemyBehaviour Build(Vector3 position, System.Action<GameObject> setup, params Task[] tasks) =>
        Object.Instantiate(Prefab(setup, tasks), position, Quaternion.identity);

    public static EnemyBehaviour Prefab(System.Action<GameObject> setup, params Task[] tasks)
    {
        GameObject root = Host.Prefab("Enemy", go =>
        {
            go.layer = LayerMask.NameToLayer("Enemy");
            Setup(go);
            go.GetComponent<BehaviorTree>().Tasks = new List<Task>(tasks);
            setup?.Invoke(go);
        });
        return root.GetComponent<EnemyBehaviour>();
    }

    /// <summary>A projectile prefab: kinematic body, sphere collider, hitbox, no art.</summary>
    public static Projectile Bolt() => Host.Prefab("Bolt", go =>
    {
        var body = go.AddComponent<Rigidbody>();
        body.isKinematic = true;
        var collider = go.AddComponent<SphereCollider>();
        Host.Add<Hitbox>(go, ("myColliders", new List<Collider> { collider }), ("myRigidbody", body));
        Host.Add<Projectile>(go, ("projectileCollider", collider), ("componentsToDisable", new Behaviour[0]),
            ("gameObjectsToDisable", new GameObject[0]), ("HitData", HitData.Default));
    }).GetComponent<Projectile>();

    public static BodyPart Part(EnemyBehaviour enemy, string name) =>
        enemy.transform.Find(name).GetComponent<BodyPart>();

    public static HitboxActivator Weapon(EnemyBehaviour enemy) =>
        enemy.transform.Find("Weapon").GetComponent<HitboxActivator>();

    private static BodyPart BodyPart(GameObject root, string name, Vector3 localPosition)
    {
        GameObject part = Host.Child(root, name, typeof(Rigidbody));
        part.transform.localPosition = localPosition;
        Host.Add<HitFlash>(part, ("renderers", new Renderer[0]));
        Host.Add<Hurtbox>(part, ("hitReceivers", new List<HitReceiver>()));
        GameObject receiver = Host.Child(part, "HitReceiver_" + name, typeof(BoxCollider), typeof(Rigidbody), typeof(HitReceiver));
        receiver.layer = root.layer;
        receiver.GetComponent<BoxCollider>().size = BodyPartSize;
        return Host.Add<BodyPart>(part,
            ("severedLimbColliders", new Collider[0]),
            ("severedLimbRenderers", new Renderer[0]),
            ("objectsShownOnSever", new GameObject[0]),
            ("objectsHiddenOnSever", new GameObject[0]));
    }

    private static void Setup(GameObject go)
    {
        go.AddComponent<NavMeshAgent>();
        go.AddComponent<BehaviorTree>();
        Host.Add<StatusReceiverSlow>(go);
        go.AddComponent<TargetReceiver>();
        GameObject model = Host.Child(go, "Model", typeof(Animator));
        model.GetComponent<Animator>().runtimeAnimatorController = Controller("Awake");
        Host.Child(go, "AttackWarning");
        Host.Add<AttackWarning>(go.transform.Find("AttackWarning").gameObject, ("gameObjectsToDisable", new GameObject[0])).enabled = false;

        BodyPart torso = BodyPart(go, "Torso", new Vector3(0f, 0.5f, 0f));
        BodyPart head = BodyPart(go, "Head", new Vector3(0f, 0.8f, 0f));
        BodyPart legL = BodyPart(go, "LegL", new Vector3(-0.1f, 0.2f, 0f));
        BodyPart legR = BodyPart(go, "LegR", new Vector3(0.1f, 0.2f, 0f));

        // The attack: an activator (off until the attack clip turns it on) over one hitbox ahead.
        GameObject weapon = Host.Child(go, "Weapon");
        GameObject box = Host.Child(weapon, "Hitbox", typeof(Rigidbody), typeof(BoxCollider));
        box.transform.localPosition = new Vector3(0f, 0.5f, 0.25f);
        box.GetComponent<BoxCollider>().size = BodyPartSize;
        Hitbox hitbox = Host.Add<Hitbox>(box, ("myColliders", new List<Collider>()));
        HitData hitData = HitData.Default;
        Host.Add<HitboxActivator>(weapon, ("hitboxes", new[] { hitbox }), ("hitData", hitData)).enabled = false;
        Host.Add<HitFilter>(go);

        var hitColors = ScriptableObject.CreateInstance<HitColorData>();
        Host.Add<EnemyHitReceiver>(go,
            ("hitColorData", hitColors),
            ("torso", torso), ("head", head), ("legs", new[] { legL, legR }),
            ("DeathUnityEvent", new UnityEngine.Events.UnityEvent()));

        Host.Add<EnemyBehaviour>(go,
            ("alertSfx", ScriptableObject.CreateInstance<SfxGroup>()),
            ("hitOptions", new AnimationOption[0]),
            ("attackOptions", new[] { Attack(0.6f) }),
            ("animSpeedMultipliers", new AnimSpeedMultipliers()),
            ("guardData", new GuardData()),
            ("lootData", new LootData()));
    }
}
