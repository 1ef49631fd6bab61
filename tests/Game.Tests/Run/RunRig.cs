using System;
using SceneLogic;
using Coffee.UIExtensions;
using UnityEngine;

namespace Tests.Run
{
    /// <summary>
    /// The run's scenes as the code asks for them: the graveyard hub, the level generator, the
    /// trial and the maw, with blank placeholders where art is missing.
    /// </summary>
    public static partial class RunRig
    {
        /// <summary>
        /// The loaded key of that name (the game compares keys by reference).
        /// </summary>
        public static LevelProgressKey Key(string name) => Global.GetLevelProgressKeyByName(name);

        public static T Asset<T>(string name) where T : ScriptableObject
        {
            var asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return asset;
        }

        /// <summary>
        /// Global, the session restored from the slot's save, the quests, the game UI's indicators and
        /// the player.
        /// </summary>
        public static PlayerLogic.Player Run(Action<SessionProgressData> save = null)
        {
            GameRig.Global();
            if (save != null)
            {
                Global.SessionProgressData.IsValid = true;
                save(Global.SessionProgressData);
            }
            GameRig.Session();
            Host.Build("QuestController", go => go.AddComponent<Quests.QuestController>());
            GameUI();
            var player = PlayerRig.Build();
            // The player prefab's room culling holds a blank doorway vision blocker.
            Host.Set(player.GetComponent<AdaptableAdjacentRoomCulling>(), "DoorwayVisionBlockerPrefab", Host.Prefab("VisionBlocker", null).transform);
            return player;
        }

        /// <summary>
        /// The game UI with its gameplay canvas, save notice, loading spinner and portal effects; its
        /// menus play no part here, so the component is left disabled (Awake only).
        /// </summary>
        public static void GameUI()
        {
            Host.Build("GameUI", go =>
            {
                Host.Add<UI.GameUI>(go,
                    ("mainMenuUI", Host.Child(go, "MainMenu", typeof(Canvas)).GetComponent<Canvas>()),
                    ("gameplayCanvas", Host.Child(go, "Gameplay", typeof(Canvas)).GetComponent<Canvas>()),
                    ("saveProgress", Host.Child(go, "SaveProgress")),
                    ("levelLoadingIndicator", Host.Child(go, "Spinner"))).enabled = false;
                UIParticle Fx(string n) => Host.Child(go, n, typeof(UIParticle)).GetComponent<UIParticle>();
                Host.Add<UI.ScreenFXPlayer>(go, ("bluePortalEffect", Fx("Blue")), ("redPortalEffect", Fx("Red")), ("secretPortalEffect", Fx("Secret")));
            });
        }

        public static int FxPlays(string effect) => GameObject.Find(effect).GetComponent<UIParticle>().PlayCount;

        /// <summary>
        /// The graveyard hub: its portal spawn, trial and maw portals, the entered-state objects of
        /// each area and one graveyard key per completed area count. The scenes its start loads hold
        /// the given content.
        /// </summary>
        public static GraveyardController Graveyard(PlayerLogic.Player player, Action<GameObject> level = null, Action<GameObject> trial = null, Action<GameObject> maw = null)
        {
            Boot.Wrapper<LevelGeneratorLoadWrapper>("LevelGenerator", level);
            Boot.Wrapper<TrialLoadWrapper>("TrialOfResolve", trial);
            Boot.Wrapper<MawLoadWrapper>("MawOfSin", maw);
            var track = Asset<Track>("Track");
            // The scene's lighting settings hold a skybox.
            RenderSettings.skybox = BlankMaterial();
            hub = Host.Build("Graveyard", go =>
            {
                ComponentEnabler Portal(string n) => Host.Add<ComponentEnabler>(Host.Child(go, n), ("GameObjects", new[] { Host.Child(go, n + "Fx") }));
                StateObjects Entered(string n)
                {
                    var state = new StateObjects();
                    Host.Set(state, "objectsToEnable", new[] { Host.Child(go, n + "Entered") });
                    Host.Set(state, "objectsToDisable", new GameObject[0]);
                    Host.Set(state, "collidersToEnable", new Collider[0]);
                    Host.Set(state, "collidersToDisable", new Collider[0]);
                    return state;
                }
                Transform spawn = Host.Child(go, "PortalSpawn").transform;
                spawn.position = new Vector3(0f, 0f, 5f);
                Host.Add<GraveyardController>(go,
                    ("portalSpawn", spawn),
                    ("mawPortal", Portal("MawPortal")),
                    ("trialPortal", Portal("TrialPortal")),
                    ("playerCamera", player.GetComponentInChildren<Camera>()),
                    ("dungeonEnteredStateObjects", Entered("Dungeon")),
                    ("caveEnteredStateObjects", Entered("Cave")),
                    ("forestEnteredStateObjects", Entered("Forest")),
                    ("redGradientSkybox", BlankMaterial()),
                    ("mawSkybox", BlankMaterial()),
                    ("graveyardMusicTrack", track),
                    ("graveyardAmbientTrack", track),
                    ("forestUnlockData", Asset<UnlockData>("Forest")),
                    ("graveyardLevelProgressKeys", new[] { Key("GraveyardA"), Key("GraveyardB"), Key("GraveyardC"), Key("GraveyardD") }));
            });
            return hub.GetComponent<GraveyardController>();
        }

        /// <summary>
        /// The level generator scene's content: one RuntimeDungeon per area (inactive until its
        /// generation post-processes), each with its LevelTransitionController and the area's keys.
        /// Each flow is a start tile with the player spawn, a tile with the transition to the
        /// second level, and a goal tile.
        /// </summary>
        public static void LevelContent(GameObject go) => LevelContent(go, null);

        /// <summary>
        /// The level content with the given room setup run on each tile prefab, and then a branch of
        /// one such room off the start tile.
        /// </summary>
        public static void LevelContent(GameObject go, Action<GameObject> room)
        {
            GameObject start = Host.Prefab("StartTile", t =>
            {
                Host.Child(t, "PlayerSpawn", typeof(PlayerSpawn)).transform.localPosition = new Vector3(1f, 0f, 2f);
                room?.Invoke(t);
            });
            GameObject middle = Host.Prefab("TransitionTile", t =>
            {
                Host.Child(t, "LevelTransition", typeof(LevelTransition));
                room?.Invoke(t);
            });
            GameObject goal = Host.Prefab("GoalTile", room);
            var flow = Asset<DunGen.Graph.DungeonFlow>("Flow");
            flow.MainPathTiles.AddRange(new[] { start, middle, goal });
            if (room != null)
            {
                flow.Branches.Add(new DunGen.Graph.DungeonFlow.Branch { Tiles = { Host.Prefab("BranchTile", room) } });
            }
            DunGen.RuntimeDungeon Area(string area)
            {
                GameObject dungeon = Host.Child(go, area);
                dungeon.SetActive(false);
                var runtime = dungeon.AddComponent<DunGen.RuntimeDungeon>();
                runtime.Generator.DungeonFlow = flow;
                LevelProgressKey[] Keys(string letter) => new[] { Key(area + letter + "1"), Key(area + letter + "2") };
                Host.Add<LevelTransitionController>(dungeon,
                    ("mainContent", Host.Child(dungeon, "Main").transform),
                    ("portalContent", Host.Child(dungeon, "Portal").transform),
                    ("tempObjects", Host.Child(dungeon, "Temp", typeof(TempObjects)).GetComponent<TempObjects>()),
                    ("ALevelProgressKeys", Keys("A")),
                    ("BLevelProgressKeys", Keys("B")),
                    ("CLevelProgressKeys", Keys("C")));
                return runtime;
            }
            Host.Add<LevelGenerator>(go, ("runtimeDungeon", Area("Dungeon")), ("runtimeCave", Area("Cave")), ("runtimeForest", Area("Forest")));
        }

        /// <summary>
        /// A run entered from the graveyard through the dungeon portal, in level A1 (of the given
        /// level content).
        /// </summary>
        public static PlayerLogic.Player InDungeonA1() => InDungeonA1(Run(), LevelContent);

        public static PlayerLogic.Player InDungeonA1(PlayerLogic.Player player, Action<GameObject> level)
        {
            Graveyard(player, level);
            Xunit.Assert.True(Host.StepUntil(() => LevelGeneratorLoadWrapper.ContentActive));
            Portal("DungeonPortal").UnityEvent_GoThroughPortal();
            Xunit.Assert.True(Host.StepUntil(() => GameSession.CurrentLevelProgressKey == Key("DungeonA1"), 10));
            Engine.Step();
            return player;
        }

        /// <summary>
        /// A secret portal as a level tile holds it, with its room prefab and its own generator,
        /// whose flow is one tile holding the room's player spawn.
        /// </summary>
        public static SecretPortal SecretPortal(Vector3 position)
        {
            GameObject tile = Host.Prefab("SecretTile", t => Host.Child(t, "PlayerSpawn").transform.localPosition = new Vector3(0f, 0f, 3f));
            var flow = Asset<DunGen.Graph.DungeonFlow>("SecretFlow");
            flow.MainPathTiles.Add(tile);
            var room = Host.Prefab("SecretRoom", go => Host.Add<SecretRoom>(go, ("GeneratorRoot", Host.Child(go, "GeneratorRoot"))));
            var track = Asset<Track>("PortalTrack");
            return Host.Build("SecretPortal", go =>
            {
                go.transform.position = position;
                Host.Add<SecretPortal>(go,
                    ("DisableRoot", Host.Child(go, "Fx")),
                    ("SecretRoomPrefab", room.GetComponent<SecretRoom>()),
                    ("TriggerCollider", go.AddComponent<BoxCollider>()),
                    ("SecretRoomSkybox", BlankMaterial()),
                    ("portalMusicTrack", track), ("portalAmbientTrack", track),
                    ("runtimeDungeon", Host.Child(go, "Generator", typeof(DunGen.RuntimeDungeon)).GetComponent<DunGen.RuntimeDungeon>()),
                    ("portalFlowA", flow), ("portalFlowB", flow), ("portalFlowC", flow));
            }).GetComponent<SecretPortal>();
        }

        /// <summary>
        /// The trial scene's content: the entrance and arena end spawns, a door, and one trial
        /// (area A) whose arena trigger has one wave with nothing to kill.
        /// </summary>
        public static void TrialContent(GameObject go)
        {
            Transform Spawn(string n, Vector3 position)
            {
                Transform t = Host.Child(go, n).transform;
                t.localPosition = position;
                return t;
            }
            GameObject arena = Host.Child(go, "ArenaA");
            Host.Add<ArenaTrigger>(Host.Child(arena, "ArenaTrigger", typeof(BoxCollider)), ("fixedSpawn", true), ("enemySpawnWaves", Waves(1)));
            var track = Asset<Track>("TrialTrack");
            var trial = new TrialData { SkyboxMaterial = BlankMaterial(), ArenaRoot = arena, ArenaReward = Host.Child(go, "RewardA"), ProgressKey = Key("TrialA"), ObjectsToDisable = new GameObject[0] };
            Host.Add<TrialArenaController>(go,
                ("EntranceSpawn", Spawn("Entrance", new Vector3(100f, 0f, 0f))),
                ("ArenaEndSpawn", Spawn("ArenaEnd", new Vector3(120f, 0f, 0f))),
                ("DirectionalLight", Host.Child(go, "Light", typeof(Light)).GetComponent<Light>()),
                ("trialBattleTrack", track), ("trialExplorationTrack", track), ("trialAmbientTrack", track),
                ("doors", new[] { Host.Add<Door>(Host.Child(go, "Door"), ("startOpen", true)) }),
                ("FloorMeshRenderer", Host.Child(go, "Floor", typeof(MeshRenderer)).GetComponent<MeshRenderer>()),
                ("CeilingMeshRenderer", Host.Child(go, "Ceiling", typeof(MeshRenderer)).GetComponent<MeshRenderer>()),
                ("TrialDatum", new[] { trial }));
        }

        /// <summary>
        /// The maw scene's content: its portal spawn, a door, the final boss arena trigger (one wave
        /// with nothing to kill) and the end-of-game lift with its return portal and orbs.
        /// </summary>
        public static void MawContent(GameObject go)
        {
            Transform Point(string n, Vector3 position)
            {
                Transform t = Host.Child(go, n).transform;
                t.localPosition = position;
                return t;
            }
            ComponentEnabler Enabler(string n) => Host.Add<ComponentEnabler>(Host.Child(go, n), ("GameObjects", new[] { Host.Child(go, n + "Fx") }));
            MeshRenderer Renderer(string n)
            {
                var renderer = Host.Child(go, n, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
                renderer.sharedMaterial = BlankMaterial();
                return renderer;
            }
            var end = Host.Add<EndOfGameTrigger>(Host.Child(go, "EndOfGame"),
                ("ReturnPortalTutorialController", Host.Child(go, "ReturnTutorial")),
                ("OptionalReturnPortal", Enabler("ReturnPortal")),
                ("Trigger", Host.Child(go, "EndTrigger", typeof(BoxCollider)).GetComponent<BoxCollider>()),
                ("LiftAudio", Host.Child(go, "LiftAudio")),
                ("StartLiftTransform", Point("LiftStart", new Vector3(200f, 0f, 0f))),
                ("EndLiftTransform", Point("LiftEnd", new Vector3(200f, 50f, 0f))),
                ("BloodRiverMeshRenderer", Renderer("BloodRiver")),
                ("MawHeadAndHandMeshRenderers", new[] { Renderer("MawHead") }),
                ("BloodTears1", Point("Tears1", Vector3.zero)),
                ("BloodTears2", Point("Tears2", Vector3.zero)),
                ("SkyOrbComponentEnabler", Enabler("SkyOrb")),
                ("GroundOrbComponentEnabler", Enabler("GroundOrb")));
            var track = Asset<Track>("MawTrack");
            Host.Add<MawController>(go,
                ("MawPortalSpawn", Point("MawPortalSpawn", new Vector3(150f, 0f, 0f))),
                ("BloodOceanWaterFx", Host.Child(go, "Water", typeof(LowPolyWater.LowPolyWater)).GetComponent<LowPolyWater.LowPolyWater>()),
                ("MawProgressKey", Key("MawOfSin")),
                ("MawExplorationTrack", track), ("MawBattleTrack", track), ("MawBossTrack", track), ("MawAmbientTrack", track),
                ("EndGameTrigger", end),
                ("Doors", new[] { Host.Add<Door>(Host.Child(go, "Door"), ("startOpen", true)) }),
                ("BattleArenaTriggers", new ArenaTrigger[0]),
                ("FinalBossArenaTrigger", Host.Add<ArenaTrigger>(Host.Child(go, "BossArena", typeof(BoxCollider)), ("fixedSpawn", true), ("enemySpawnWaves", Waves(1)))));
        }

        /// <summary>
        /// The story book canvas with its page and skip inputs and the end book of two pages.
        /// </summary>
        public static StoryBookManager StoryBooks()
        {
            var end = Asset<StoryBook>("EndGame");
            end.ChapterPages = new[] { "The end.", "Truly." };
            return Host.Build("StoryBookManager", go =>
            {
                GameObject root = Host.Child(go, "Root");
                Host.Add<StoryBookManager>(go,
                    ("RootCanvasGroup", root.AddComponent<CanvasGroup>()),
                    ("TextCanvasGroup", Host.Child(root, "Text", typeof(CanvasGroup)).GetComponent<CanvasGroup>()),
                    ("CanvasRoot", root),
                    ("ContinueButtonPrompt", Host.Child(root, "Continue")),
                    ("SkipButtonPrompt", Host.Child(root, "Skip")),
                    ("StoryText", Host.Child(root, "Story", typeof(TMPro.TextMeshProUGUI)).GetComponent<TMPro.TextMeshProUGUI>()),
                    ("NextPageInputActionReference", UnityEngine.InputSystem.InputActionReference.Create(Global.GameInput.FindAction("UI/NextPage"))),
                    ("SkipInputActionReference", UnityEngine.InputSystem.InputActionReference.Create(Global.GameInput.FindAction("UI/Skip"))),
                    ("EndGameStoryBook", end),
                    ("RandomStoryBooks", new StoryBook[0]));
                root.SetActive(false);
                go.GetComponent<StoryBookManager>().enabled = false;
            }).GetComponent<StoryBookManager>();
        }

        /// <summary>
        /// Arena waves (ArenaTrigger's own private type) with nothing to kill.
        /// </summary>
        public static Array Waves(int count)
        {
            Type wave = typeof(ArenaTrigger).GetNestedType("EnemySpawnWave", System.Reflection.BindingFlags.NonPublic);
            Array waves = Array.CreateInstance(wave, count);
            for (int i = 0; i < count; i++)
            {
                waves.SetValue(Activator.CreateInstance(wave), i);
            }
            return waves;
        }

        public static Material BlankMaterial() => new Material((Shader)null);

        private static GameObject hub;

        /// <summary>
        /// Whether the graveyard's object of that name is shown (set active).
        /// </summary>
        public static bool Shown(string name) => hub.transform.Find(name).gameObject.activeSelf;

        /// <summary>
        /// A portal of the given tag, as the graveyard and the levels hold them.
        /// </summary>
        public static Portal Portal(string tag, Vector3 position = default)
        {
            return Host.Build(tag, go =>
            {
                go.tag = tag;
                go.transform.position = position;
                go.AddComponent<Portal>();
            }).GetComponent<Portal>();
        }
    }
}
