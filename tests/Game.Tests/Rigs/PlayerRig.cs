/*
 * Builds the player object for tests, adding Player and its companion components and passing each
 * serialized reference as a name and value pair to Host.Add, with blank children, blank sound
 * groups and empty arrays where the prefab would hold art. Build first ensures the scene
 * singletons and the class placeholders, then runs Setup inside Host.Build's callback on the root.
 * Setup adds components so that each one created earlier (motor, slow status, camera, movement,
 * health, guard, IK sockets, bash) is handed to those added after it, ending with Player, which
 * takes most of them. WeaponPrefab, Hitbox and Sfx are reused across this partial class; Sword
 * builds on WeaponPrefab and Staff builds on Sword.
 */
using System;
using Colorful;
using HitDetection;
using KinematicCharacterController;
using PlayerActionLogic;
using PlayerLogic;
using SpecialAbilities;
using StatusLogic;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// The player prefab as the code asks for it: Player and its companions with their serialized
/// references, a MainCamera, colliders, blank placeholders where art is missing; and the scene
/// singletons a run of the player calls. Call GameRig.Global() (and GameRig.Session()) first.
/// </summary>
public static partial class PlayerRig
{
    /// <summary>
    /// The player object, active (Awake has run; Start and the deferred PostInitialize run on the
    /// next Engine.Step).
    /// </summary>
    public static Player Build(Vector3 position = default)
    {
        // Scene runs first so the singletons a player's run calls exist before the player's
        // components are added; Single keeps any that a test built beforehand.
        Scene();
        // Only empty slots of the class asset are filled, so an ability or weapon that a test set
        // on Global.PlayerClass beforehand is kept.
        ClassPlaceholders(Global.PlayerClass);
        GameObject root = Host.Build("Player", go =>
        {
            // Tag, layer and position are set on the root before Setup adds any component.
            go.tag = "Player";
            go.layer = LayerMask.NameToLayer("Player");
            go.transform.position = position;
            Setup(go);
        });
        // Setup adds Player to the root object itself, so it is read from there.
        return root.GetComponent<Player>();
    }

    /// <summary>
    /// The action of the game's input asset (held by Global), e.g. "Player/Move".
    /// </summary>
    public static InputAction Action(string path) => Global.GameInput.FindAction(path, true);

    /// <summary>
    /// The name is prefixed with the map, so "Swing" becomes "Player/Swing"; Action passes true to
    /// FindAction, so an unknown name throws instead of returning null.
    /// </summary>
    private static InputActionReference Ref(string name) => InputActionReference.Create(Action("Player/" + name));

    /// <summary>
    /// Blank placeholders for the class's art: a starting weapon prefab and an ability prefab.
    /// </summary>
    public static void ClassPlaceholders(PlayerClassData playerClass)
    {
        // Three cases: with no ability data the whole BattleCry data is used; with data but no
        // prefab only the BattleCry prefab is taken and the data keeps its own name and cooldown;
        // data that has a prefab is left as it is.
        if (playerClass.SpecialAbility == null)
        {
            playerClass.SpecialAbility = AbilityData();
        }
        else if (playerClass.SpecialAbility.Prefab == null)
        {
            playerClass.SpecialAbility.Prefab = AbilityData().Prefab;
        }
        if (playerClass.StartingWeapon == null)
        {
            playerClass.StartingWeapon = WeaponPrefab("StartingWeapon");
        }
    }

    /// <summary>
    /// Each call creates a new in-memory asset and a new prefab, so two calls never share an
    /// ability object.
    /// </summary>
    public static SpecialAbilityData AbilityData()
    {
        var data = ScriptableObject.CreateInstance<SpecialAbilityData>();
        data.name = "BattleCry";
        // The AudioSource passed as "AudioSource" is added on the same object as the BattleCry.
        data.Prefab = Host.Prefab("BattleCry", go => Host.Add<BattleCry>(go, ("AudioSource", go.AddComponent<AudioSource>()))).GetComponent<BattleCry>();
        data.Cooldown = 10f;
        return data;
    }

    /// <summary>
    /// A blank weapon prefab: collider, main hand content with a hitbox, no art.
    /// </summary>
    public static WeaponPickUp WeaponPrefab(string name)
    {
        return Host.Prefab(name, go =>
        {
            // The pickup sits on the Interactive layer with a box collider, which is also the
            // layer LayerUtility's interactive mask is built from in Scene.
            go.layer = LayerMask.NameToLayer("Interactive");
            go.AddComponent<BoxCollider>();
            Host.Add<Interactive>(go, ("interactiveType", Interactive.InteractiveType.Weapon));
            GameObject mesh = Host.Child(go, "Mesh", typeof(MeshRenderer));
            mesh.GetComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
            // Only the main hand content is filled: its hitbox is a child of Mesh, so it moves
            // with WeaponTransform; the off hand content stays empty.
            Host.Add<WeaponPickUp>(go,
                ("BaseName", name),
                ("swingSfx", Sfx()),
                ("hitSfx", Sfx()),
                ("durabilityStats", new DurabilityStats()),
                ("weaponContentMainHand", new WeaponContent
                {
                    HandReference = Host.Child(go, "HandReference").transform,
                    WeaponTransform = mesh.transform,
                    weaponHitbox = Hitbox(mesh, "Hitbox"),
                    MeshRenderer = mesh.GetComponent<MeshRenderer>(),
                }),
                ("weaponContentOffHand", new WeaponContent()),
                ("animatorOverride", new AnimatorOverrideController()));
            // The emission lerp gets the weapon's one mesh renderer and no skinned renderers, the
            // reverse of the body's lerps in Setup.
            Host.Add<EmissionLerp>(go,
                ("emissiveMaterials", new[] { mesh.GetComponent<MeshRenderer>() }),
                ("emissiveMaterialsSkinned", new SkinnedMeshRenderer[0]));
        }).GetComponent<WeaponPickUp>();
    }

    /// <summary>
    /// A blank equipment prefab of the given type (collider on the Interactive layer, no art).
    /// </summary>
    public static Equipment EquipmentPrefab(string name, Equipment.EquipmentType type)
    {
        return Host.Prefab(name, go =>
        {
            go.layer = LayerMask.NameToLayer("Interactive");
            go.AddComponent<BoxCollider>();
            Host.Add<Interactive>(go, ("interactiveType", Interactive.InteractiveType.Equipment));
            // Equipment gets its type and a fresh DurabilityStats; it has no mesh or hitbox.
            Host.Add<Equipment>(go, ("equipmentType", type), ("durabilityStats", new DurabilityStats()));
        }).GetComponent<Equipment>();
    }

    /// <summary>
    /// A hitbox child with its rigidbody and collider.
    /// </summary>
    public static Hitbox Hitbox(GameObject parent, string name)
    {
        // Unlike the hitboxes in Sword, Ability and Procs, this one also passes its rigidbody as
        // myRigidbody.
        GameObject box = Host.Child(parent, name, typeof(Rigidbody), typeof(BoxCollider));
        return Host.Add<Hitbox>(box,
            ("myRigidbody", box.GetComponent<Rigidbody>()),
            ("myColliders", new System.Collections.Generic.List<Collider> { box.GetComponent<BoxCollider>() }));
    }

    /// <summary>A blank sound group (no clips).</summary>
    public static SfxGroup Sfx() => ScriptableObject.CreateInstance<SfxGroup>();

    /// <summary>
    /// Part creates a named child and adds T there with the given fields; Setup uses it for the two
    /// emission lerps.
    /// </summary>
    private static T Part<T>(GameObject parent, string name, params (string, object)[] fields) where T : Component
    {
        return Host.Add<T>(Host.Child(parent, name), fields);
    }

    private static void Setup(GameObject go)
    {
        // Body and motor.
        var capsule = go.AddComponent<CapsuleCollider>();
        // The motor and the slow status are created first because both are passed to
        // PlayerMovementController, and the slow status also to PlayerActionController.
        var motor = Host.Add<KinematicCharacterMotor>(go);
        var slow = Host.Add<StatusReceiverSlow>(go, ("IsPlayer", true));
        // The hurtbox starts with an empty receiver list; Body adds a HitReceiver child for hits.
        Host.Add<Hurtbox>(go, ("hitReceivers", new System.Collections.Generic.List<HitReceiver>()));

        // Camera.
        GameObject crouchRoot = Host.Child(go, "CrouchRoot");
        // The chain CrouchRoot, Head (1.6 up), HeadBob, PlayerCam puts the camera at head height;
        // crouchRoot is passed to the movement controller, so moving it carries the whole camera
        // chain.
        GameObject head = Host.Child(crouchRoot, "Head");
        head.transform.localPosition = new Vector3(0f, 1.6f, 0f);
        GameObject headBob = Host.Child(head, "HeadBob");
        GameObject camObject = Host.Child(headBob, "PlayerCam", typeof(Camera), typeof(AudioListener));
        // The MainCamera tag is what lets Camera.main find this camera.
        camObject.tag = "MainCamera";
        var cam = camObject.GetComponent<Camera>();
        Host.Add<CameraLook>(camObject);
        var vignette = Host.Add<FastVignette>(camObject);
        var lens = Host.Add<LensDistortionBlur>(camObject);
        Host.Add<DirectionalBlur>(camObject);

        var movement = Host.Add<PlayerMovementController>(go,
            ("kinematicCharacterMotor", motor),
            ("statusReceiverSlow", slow),
            ("mainCamera", cam),
            ("crouchRoot", crouchRoot.transform),
            ("lensDistortionBlur", lens),
            ("moveActionReference", Ref("Move")),
            ("crouchActionReference", Ref("Crouch")),
            ("dashSfx", Sfx()), ("grassWalkSfx", Sfx()), ("floorWalkSfx", Sfx()), ("landSfx", Sfx()));
        // The head bob sits on HeadBob, between Head and the camera, so its motion moves the
        // camera and the IK rig below it.
        Host.Add<EnabledHeadBob>(headBob, ("playerMovementController", movement));

        // Health receives the vignette that sits on the player camera.
        var health = Host.Add<PlayerHealth>(go, ("fastVignette", vignette));
        var guard = Host.Add<PlayerGuard>(go, ("blockSfx", Sfx()), ("parrySfx", Sfx()));
        var hitReceiver = Host.Add<PlayerHitReceiver>(go, ("gruntSfx", Sfx()));

        // IK rig: the animator with its targets and the body rig.
        GameObject ik = Host.Child(camObject, "IK", typeof(Animator));
        // The controller's default state is "Idle", the state EndClip plays to end a clip.
        ik.GetComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController { defaultState = "Idle" };
        GameObject ikRoot = Host.Child(ik, "IKRoot");
        // IK is a child of the camera, so the hands, sockets and IK targets follow the view.
        GameObject rig = Host.Child(ik, "RigRoot");
        GameObject body = Host.Child(rig, "Rig", typeof(Animator));
        Transform T(string n) => Host.Child(ikRoot, n).transform;
        // The two sockets are passed both to PlayerIKController and to Player as its hand rig
        // transforms, so both see the same objects.
        Transform rightSocket = T("RightHandSocket"), leftSocket = T("LeftHandSocket");
        Host.Add<PlayerIKController>(ik,
            ("ikAnimator", ik.GetComponent<Animator>()),
            ("rigAnimator", body.GetComponent<Animator>()),
            ("unarmedAnimatorOverride", new AnimatorOverrideController()),
            ("equipmentRoot", T("EquipmentRoot")),
            ("rightHandSocket", rightSocket), ("rightHandAnimTarget", T("RightHandAnimTarget")),
            ("rightHandIKTarget", T("RightHandIKTarget")), ("rightElbowIKTarget", T("RightElbowIKTarget")),
            ("rightFootIKTarget", T("RightFootIKTarget")), ("rightKneeIKTarget", T("RightKneeIKTarget")),
            ("leftHandSocket", leftSocket), ("leftHandAnimTarget", T("LeftHandAnimTarget")),
            ("leftHandIKTarget", T("LeftHandIKTarget")), ("leftElbowIKTarget", T("LeftElbowIKTarget")),
            ("leftFootIKTarget", T("LeftFootIKTarget")), ("leftKneeIKTarget", T("LeftKneeIKTarget")));

        // Attack, bash, actions, combos.
        Hitbox Box(string n) => Hitbox(go, n);
        // The bash controller is built before PlayerActionController because it is passed to it.
        var bash = Host.Add<PlayerBashController>(go, ("leftBashHitbox", Box("LeftBash")), ("rightBashHitbox", Box("RightBash")), ("bashHitSfx", Sfx()));
        Host.Add<PlayerWeaponController>(go);
        // PlayerActionController gets the same IK animator as PlayerIKController; its new
        // PotionModelData is later read back and filled by Combat.
        Host.Add<PlayerActionController>(go,
            ("ikAnimator", ik.GetComponent<Animator>()),
            ("kickHitbox", Box("Kick")),
            ("kickHitSfx", Sfx()),
            ("statusReceiverSlow", slow),
            ("playerBashController", bash),
            ("kickInputActionReference", Ref("Kick")),
            ("bashInputActionReference", Ref("Bash")),
            ("attackInputActionReference", Ref("Swing")),
            ("abilityInputActionReference", Ref("Ability")),
            ("healthFlaskInputActionReference", Ref("HealthFlask")),
            ("wizardOilInputActionReference", Ref("WizardOil")),
            ("blockInputActionReference", Ref("Block")),
            ("swapInputActionReference", Ref("SwapWeapon")),
            ("unequipInputActionReference", Ref("EquipUnarmed")),
            ("equipSlot1InputActionReference", Ref("EquipSlot1")),
            ("equipSlot2InputActionReference", Ref("EquipSlot2")),
            ("potionModelData", new PotionModelData()));
        // PlayerCombos gets no fields here; Combat sets its combo assets.
        Host.Add<PlayerCombos>(go);
        Host.Add<PlayerRaycast>(go);

        // Looks and lights.
        GameObject lights = Host.Child(go, "Lights");
        // Each ramp light is a child of Lights, whose transform Player receives as
        // playerLightParent.
        RampUpLight Ramp(string n)
        {
            GameObject l = Host.Child(lights, n, typeof(Light));
            return Host.Add<RampUpLight>(l, ("Light", l.GetComponent<Light>()));
        }
        // The one skinned body renderer feeds both emission lerps and playerVisibleObjects.
        GameObject skin = Host.Child(go, "Body", typeof(SkinnedMeshRenderer));
        skin.GetComponent<SkinnedMeshRenderer>().sharedMaterial = new Material((Shader)null);
        EmissionLerp Emission(string n) => Part<EmissionLerp>(go, n,
            ("emissiveMaterials", new MeshRenderer[0]),
            ("emissiveMaterialsSkinned", new[] { skin.GetComponent<SkinnedMeshRenderer>() }));
        // The invulnerability effect starts inactive.
        GameObject invulnerability = Host.Child(go, "InvulnerabilityEffect");
        invulnerability.SetActive(false);
        var culling = Host.Add<AdaptableAdjacentRoomCulling>(go);

        // Player is added last, since its fields take the components built above.
        Host.Add<Player>(go,
            ("playerCam", cam),
            ("playerPianoRoll", go.AddComponent<AudioSource>()),
            ("playerLightParent", lights.transform),
            ("playerHitReceiver", hitReceiver),
            ("playerHealth", health),
            ("playerGuard", guard),
            ("nearRampUpLight", Ramp("Near")),
            ("farRampUpLight", Ramp("Far")),
            ("playerMovementController", movement),
            ("bloodyCrossParent", Host.Child(go, "BloodyCross").transform),
            ("leftHandRigTransform", leftSocket),
            ("rightHandRigTransform", rightSocket),
            ("playerCollider", capsule),
            ("bodyEmissionLerp", Emission("BodyEmission")),
            ("bodyWeaponEmissionLerp", Emission("BodyWeaponEmission")),
            ("invulnerabilityEffect", invulnerability),
            ("adaptableAdjacentRoomCulling", culling),
            ("playerVisibleObjects", new[] { skin }),
            ("weaponInfusionHandParticles", new ParticleSystem[0]),
            ("bloodyPalmHandParticles", new ParticleSystem[0]),
            ("jumpScareCameraEffects", new BaseEffect[0]),
            ("allCameras", new[] { cam }),
            ("fovCameras", new[] { cam }));
    }

    /// <summary>
    /// Builds a scene singleton unless one exists (a test that needs its own builds it first).
    /// </summary>
    public static void Single<T>(Action<GameObject> setup = null) where T : ProtectedSingletonBehavior<T>
    {
        // A singleton that already exists is kept and setup is not run for it.
        if (!ProtectedSingletonBehavior<T>.Exists)
        {
            Host.Build(typeof(T).Name, go =>
            {
                go.AddComponent<T>();
                // setup runs after T is added, so the callback can read T with GetComponent, as
                // the SoundBridge callback does.
                setup?.Invoke(go);
            });
        }
    }

    /// <summary>
    /// The singletons of the level scene that a player's run calls.
    /// </summary>
    public static void Scene()
    {
        // Every public field of type SfxGroup on SoundBridge gets its own blank group; fields of
        // any other type are left alone.
        Single<SoundBridge>(go =>
        {
            foreach (System.Reflection.FieldInfo field in typeof(SoundBridge).GetFields())
            {
                if (field.FieldType == typeof(SfxGroup))
                {
                    field.SetValue(go.GetComponent<SoundBridge>(), Sfx());
                }
            }
        });
        // The loot controller gets no spawnable loot or weapons, only an item highlight prefab.
        Single<LootController>(go => Host.Add<LootController>(go,
            ("spawnableLoot", new MazeSpawnableGameObject[0]),
            ("spawnableWeapons", new MazeSpawnableGameObject[0]),
            ("itemHighlight", Host.Prefab("ItemHighlight", h => h.AddComponent<VLB.VolumetricLightBeamSD>()).GetComponent<VLB.VolumetricLightBeamSD>())));
        if (!LayerUtility.Exists)
        {
            // Each mask is built from a single layer name; staticNotWallLayerMask is 0, which
            // covers no layer.
            Host.Build("LayerUtility", go => Host.Add<LayerUtility>(go,
                ("enemyLayerMask", (LayerMask)LayerMask.GetMask("Enemy")),
                ("wallLayerMask", (LayerMask)LayerMask.GetMask("Wall")),
                ("staticNotWallLayerMask", (LayerMask)0),
                ("doorLayerMask", (LayerMask)LayerMask.GetMask("Door")),
                ("solidDoorLayerMask", (LayerMask)LayerMask.GetMask("SolidDoor")),
                ("interactiveLayerMask", (LayerMask)LayerMask.GetMask("Interactive")),
                ("floorLayerMask", (LayerMask)LayerMask.GetMask("Floor"))));
        }
    }
}
