/*
 * A singleton behaviour that holds the loaded save file, the normal and hard progress records, and
 * data tables loaded from Resources, and exposes all of them through static members. On awake it
 * picks the starting class and colour palette, loads the tables once, loads input bindings and the
 * save, selects slot 0, and then loads the graveyard or the main menu unless the test scene is
 * active. Progress reads go through ActiveProgressData, which chooses the normal or hard record by
 * HardMode. Level progress writes are checked against a set of known key names built on first
 * load. SaveSessionProgress copies live player, quest and session state into the current slot and
 * writes the whole file.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using System.Collections.Generic;
using SceneLogic;
using Steamworks;

public class Global : ProtectedSingletonBehavior<Global>
{
    [SerializeField] private InputActionAsset gameInput;

    [SerializeField] private PlayerClassData startingClass;
    /// <summary>
    /// The whole save file; it is replaced on every load and by ClearGameData, and SaveGameData
    /// always writes this object.
    /// </summary>
    private GameSaveData gameSaveData;
    /// <summary>
    /// Set from ProcessProgressData, which returns the object it was given, so this is the same
    /// object held in gameSaveData and edits here reach the file on the next save.
    /// </summary>
    private GameProgressData gameProgressData;
    private GameProgressData gameProgressDataHard;
    /// <summary>
    /// Names of every LevelProgressKey asset. It stays null until the first DoLoadGameData, so
    /// SaveLevelProgress, TestUnlockAll and ProcessProgressData depend on a load having run.
    /// </summary>
    private static HashSet<string> levelProgressKeysHashSet;
    public static LevelProgressKey[] AllPossibleLevelProgressKeys;

    public static InputActionAsset GameInput {
        get => Instance.gameInput;
    }
    public static PlayerClassData[] AllPlayerClassData { get; private set; }
    public static PerkDataEquip[] PerkDataEquip { get; private set; }
    public static PerkDataPermanent[] PerkDataPermanent { get; private set; }

    public static bool HardMode { get; set; }

    public static int SessionSaveSlotIndex { get; set; }
    /// <summary>
    /// Indexes the slot list directly, so SessionSaveSlotIndex must be within
    /// AllSessionProgressData's count.
    /// </summary>
    public static SessionProgressData SessionProgressData { get => AllSessionProgressData[SessionSaveSlotIndex]; }
    public static List<SessionProgressData> AllSessionProgressData { get => Instance.gameSaveData.AllSessionProgressData; }

    /// <summary>
    /// With no instance this returns a new, unsaved object, so writes made through it are lost.
    /// </summary>
    public static MetaProgressData MetaProgressData {
        get {
            if (!Exists)
            {
                return new MetaProgressData();
            }
            return Instance.gameSaveData.MetaProgressData;
        }
    }


    public const string AbsolutionColorTag = "<color=lightblue>";
    public const string TormentColorTag = "<color=#FF7255>";

    /// <summary>
    /// Selects the record by HardMode at each call, so a reference kept across a HardMode change
    /// still points at the old mode's data.
    /// </summary>
    public static GameProgressData ActiveProgressData {
        get {
            if (!Exists)
            {
                return new GameProgressData();
            }
            if (!HardMode)
            {
                return Instance.gameProgressData;
            }
            else
            {
                return Instance.gameProgressDataHard;
            }
        }
    }

    /// <summary>
    /// A time of zero or less means no record. Worked cases: normal 1200 and hard 900 give 900;
    /// normal 0 and hard 900 give 900; normal 900 and hard 0 give 900; both 0 give 0.
    /// </summary>
    public static float GetBestOverallCompletionTime()
    {
        if (!Exists)
        {
            return 0;
        }
        var normalTime = Instance.gameProgressData.BestCompletionTime;
        var hardTime = Instance.gameProgressDataHard.BestCompletionTime;

        var minTime = normalTime;
        if (minTime <= 0 || (hardTime > 0 && hardTime < normalTime))
        {
            minTime = hardTime;
        }
        return minTime;
    }

    /// <summary>
    /// Counts classes with at least one clear flag, so a class cleared in both modes still counts
    /// once; the integer count is returned as a float.
    /// </summary>
    public static float GetTotalAbsolutionCount()
    {
        int absolutions = 0;
        foreach (var classProgressData in MetaProgressData.ClassProgressDatum)
        {
            if (classProgressData.ClearNormal || classProgressData.ClearNormalFull || classProgressData.ClearHard || classProgressData.ClearHardFull)
            {
                absolutions++;
            }
        }
        return absolutions;
    }

    public static int ActiveStoredEssence {
        get => ActiveProgressData.Essence;
        set {
            // Clamps into the range from 0 to the cap. With a cap of 500, 620 is stored as 500 and
            // -10 as 0.
            var cappedEssence = Mathf.Clamp(value, 0, UnlockState.GetEssenceCap());
            ActiveProgressData.Essence = cappedEssence;
        }
    }

    /// <summary>
    /// Reads the normal record regardless of HardMode; HardStoredEssence below is the hard-mode
    /// counterpart.
    /// </summary>
    public static int NormalStoredEssence {
        get {
            if (!Exists)
            {
                return 0;
            }
            return Instance.gameProgressData.Essence;
        }
    }

    public static int HardStoredEssence {
        get {
            if (!Exists)
            {
                return 0;
            }
            return Instance.gameProgressDataHard.Essence;
        }
    }

    public static UnlockData[] AllUnlockData { get; private set; }

    public static PlayerClassData PlayerClass { get; set; }

    [SerializeField] private ColorPaletteData startingColorPalette;

    public static ColorPaletteData ColorPalette { get; set; }

    protected override void ProcessAwake()
    {
        PlayerClass = startingClass;
        ColorPalette = startingColorPalette;
        // A stored palette name replaces the starting palette only when an asset with that name
        // exists. The GetString default is unused because the key was checked first. If several
        // assets share the name, the last one wins.
        if (PlayerPrefs.HasKey(ColorPaletteData.ActiveColorPaletteKey))
        {
            foreach (var colorPalette in ColorPaletteData.AllColorPaletteData)
            {
                if (colorPalette.name == PlayerPrefs.GetString(ColorPaletteData.ActiveColorPaletteKey, colorPalette.name))
                {
                    ColorPalette = colorPalette;
                }
            }
        }

        // The tables are static and loaded only while null, so a later awake reuses the arrays
        // already loaded.
        if (AllUnlockData == null) {
            AllUnlockData = Resources.LoadAll<UnlockData>("UnlockData");
        }

        if (PerkDataPermanent == null)
        {
            PerkDataPermanent = Resources.LoadAll<PerkDataPermanent>("PerkPermanent");
        }
        if (PerkDataEquip == null)
        {
            PerkDataEquip = Resources.LoadAll<PerkDataEquip>("PerkEquip");
        }

        if (AllPlayerClassData == null) {
            AllPlayerClassData = Resources.LoadAll<PlayerClassData>("PlayerClassData");
        }

        InputMapper.LoadBindings();

        // LoadGameData must come first, because SetSession reads the slot list held in
        // gameSaveData.
        LoadGameData();
        SetSession(0);
        // In the test scene, setup stops here, before the graveyard or menu load.
        if (TestLoadWrapper.SceneIsActive()) { return; }

        if (GraveyardLoadWrapper.Exists) {
            GraveyardLoadWrapper.Load();
        } else {
            MainMenuLoadWrapper.Load();
        }
    }

    public static void ClearGameData()
    {
        if (!Exists) {
            return;
        }
        // The empty save is written and then read back through the normal load path, so Initialize
        // and the key pruning run on it and the progress references are re-pointed at the new
        // data.
        Instance.gameSaveData = new GameSaveData();
        SaveGameData();
        LoadGameData();
        PlayerClass = Instance.startingClass;
    }

    public static void SetSession(int sessionIndex)
    {
        SessionSaveSlotIndex = sessionIndex;
        // Initialize runs before IsValid is read; an invalid slot leaves PlayerClass and HardMode as
        // they were.
        SessionProgressData.Initialize();
        
        if (!SessionProgressData.IsValid) {
            return;
        }

        // HardMode is taken from the slot even if no class matches below. In that case PlayerClass
        // keeps its previous value.
        HardMode = SessionProgressData.HardMode;
        foreach (var classData in AllPlayerClassData) {
            if (SessionProgressData.ClassType == classData.MyType) {
                PlayerClass = classData;
                return;
            }
        }
    }


    public static void TestUnlockAll()
    {
        if (!Exists)
        {
            return;
        }
        // Marks every known key completed in whichever mode HardMode currently selects, then sets
        // experience to what GetLevelExperience returns for 27. The best time is set only on the
        // normal record.
        foreach (var levelKey in levelProgressKeysHashSet)
        {
            SaveLevelProgress(levelKey, UI.ProgressBlock.ProgressState.VisitedCompleted);
        }
        MetaProgressData.TotalExperience = MetaProgressData.GetLevelExperience(27);
        MetaProgressData.CanUnlockHoarder = true;
        Instance.gameProgressData.BestCompletionTime = 1800;
        SaveGameData();
    }    

    /// <summary>
    /// The first visited MawOfSin key in array order returns at once with its AreaLevel, not its
    /// TotalLevel. Otherwise the highest TotalLevel wins, with ties keeping the earlier key. For
    /// example, visited keys with totals 3 and 7 give 7, and no visited keys give 0.
    /// </summary>
    public static int GetHighestLevelVisited()
    {
        LevelProgressKey highestLevelProgressKey = null;
        foreach (var levelProgressKey in AllPossibleLevelProgressKeys)
        {
            if (LevelProgressData.VisitedLevel(levelProgressKey))
            {
                if (levelProgressKey.LevelType == LevelProgressKey.AreaLevelType.MawOfSin) {
                    return levelProgressKey.AreaLevel;
                }
                if (highestLevelProgressKey == null)
                {
                    highestLevelProgressKey = levelProgressKey;
                }
                else
                {
                    if (levelProgressKey.TotalLevel > highestLevelProgressKey.TotalLevel)
                    {
                        highestLevelProgressKey = levelProgressKey;
                    }
                }
            }
        }
        return highestLevelProgressKey == null ? 0 : highestLevelProgressKey.TotalLevel;
    }

    /// <summary>
    /// Collects the visited keys of the requested type, then replaces the current best whenever
    /// IsNewAreaRecord(candidate, best) is true. It returns null when none of that type has been
    /// visited.
    /// </summary>
    public static LevelProgressKey GetBestLevelProgressKey(LevelProgressKey.AreaLevelType levelType)
    {
        var visitedLevelProgressKeys = new List<LevelProgressKey>();
        foreach (var levelProgressKey in AllPossibleLevelProgressKeys)
        {
            if (levelProgressKey.LevelType != levelType)
            {
                continue;
            }
            if (LevelProgressData.VisitedLevel(levelProgressKey))
            {
                visitedLevelProgressKeys.Add(levelProgressKey);
            }
        }
        LevelProgressKey bestLevelProgressKey = null;
        foreach (var visitedLevelProgressKey in visitedLevelProgressKeys)
        {
            if (bestLevelProgressKey == null)
            {
                bestLevelProgressKey = visitedLevelProgressKey;
            }
            else
            {
                if (GameProgressData.IsNewAreaRecord(visitedLevelProgressKey, bestLevelProgressKey))
                {
                    bestLevelProgressKey = visitedLevelProgressKey;
                }
            }
        }
        return bestLevelProgressKey;
    }

    public static void SaveLevelProgress(string levelKey, UI.ProgressBlock.ProgressState progressState)
    {
        // Unknown keys are rejected before any write. Null or empty keys are dropped silently, and
        // any other unknown key is logged. With no instance, nothing is saved.
        if (!levelProgressKeysHashSet.Contains(levelKey))
        {
            if (!string.IsNullOrEmpty(levelKey))
            {
                Debug.Log("Tried to add invalid key: " + levelKey);
            }            
            return;
        }
        if (Exists)
        {
            Instance.DoSaveLevelProgress(levelKey, progressState);
        }
    }

    /// <summary>
    /// A new entry takes the given state and shows the unlock only when it is VisitedCompleted. An
    /// existing entry changes only when the new state ranks higher in the enum order, so progress
    /// never moves back. The achievement call runs on every VisitedCompleted save, including
    /// repeats.
    /// </summary>
    private void DoSaveLevelProgress(string levelKey, UI.ProgressBlock.ProgressState progressState)
    {        
        var levelProgressData = HardMode ? gameProgressDataHard.GetLevelProgressData(levelKey) : gameProgressData.GetLevelProgressData(levelKey);
        if (levelProgressData == null)
        {
            levelProgressData = new LevelProgressData
            {
                levelKey = levelKey,
                progressState = progressState
            };            
            if (levelProgressData.progressState == UI.ProgressBlock.ProgressState.VisitedCompleted)
            {
                GameSession.ShowUnlock(levelKey);
            }
            if (HardMode)
            {
                gameProgressDataHard.LevelProgressDatum.Add(levelProgressData);
            }
            else
            {
                gameProgressData.LevelProgressDatum.Add(levelProgressData);
            }
        }
        else
        {
            if (progressState > levelProgressData.progressState)
            {
                GameSession.ShowUnlock(levelKey);
                levelProgressData.progressState = progressState;
            }
        }

        if (progressState == UI.ProgressBlock.ProgressState.VisitedCompleted)
        {
            AchievementController.ShowSteamLevelAchievement(levelKey);
        }
    }

    /// <summary>
    /// Linear search by asset name; returns the first match, or null.
    /// </summary>
    public static LevelProgressKey GetLevelProgressKeyByName(string keyName)
    {
        foreach (var levelProgressKey in AllPossibleLevelProgressKeys)
        {
            if (levelProgressKey.name == keyName)
            {
                return levelProgressKey;
            }
        }
        return null;
    }

    /// <summary>
    /// Returns the first TrialOfResolve key for the given area letter, or null if there is none.
    /// </summary>
    public static LevelProgressKey GetTrialProgressKeyByArea(LevelProgressKey.AreaLetterType areaLetter)
    {
        foreach (var levelProgressKey in AllPossibleLevelProgressKeys)
        {
            if (levelProgressKey.LevelType == LevelProgressKey.AreaLevelType.TrialOfResolve && levelProgressKey.AreaLetter == areaLetter)
            {
                return levelProgressKey;
            }
        }
        return null;
    }

    public static void LoadGameData()
    {
        // Unity's bool conversion makes this skip both a missing and a destroyed instance.
        if (Instance) {
            Instance.DoLoadGameData();
        }
    }

    private void DoLoadGameData() {
        // The key set and the key assets are built only once per run, while later calls still
        // reload the file.
        if (levelProgressKeysHashSet == null)
        {
            levelProgressKeysHashSet = new HashSet<string>();
            if (AllPossibleLevelProgressKeys == null)
            {
                AllPossibleLevelProgressKeys = Resources.LoadAll<LevelProgressKey>("LevelProgressKeys");
            }
            foreach (var levelProgressKey in AllPossibleLevelProgressKeys)
            {
                levelProgressKeysHashSet.Add(levelProgressKey.name);
            }
        }

        gameSaveData = SaveLoadFile.Load();

        // Initialize runs before the progress records are processed. ProcessProgressData iterates
        // LevelProgressDatum without a null check.
        gameSaveData.Initialize();

        gameProgressData = ProcessProgressData(gameSaveData.GameProgressData);
        gameProgressDataHard = ProcessProgressData(gameSaveData.GameProgressDataHard);

        gameSaveData.MetaProgressData.Initialize();

        // Any slot whose VersionNumber is not 1 is replaced with fresh data. Saving is deferred
        // here so the file is written once, at the end of the load.
        for (int i = 0; i < AllSessionProgressData.Count; i++)
        {
            if (AllSessionProgressData[i].VersionNumber != 1)
            {
                ClearSessionProgressData(i, false);
            }
        }

        SaveGameData();
    }

    /// <summary>
    /// Works in place and returns the same object. It ensures a quest list exists and drops entries
    /// whose key is not in the known set. The loop runs backwards so RemoveAt does not skip items:
    /// with [A, X, B] and X unknown, i=2 keeps B, i=1 removes X, and i=0 keeps A.
    /// </summary>
    private static GameProgressData ProcessProgressData(GameProgressData dataToProcess)
    {
        var gameProgressData = dataToProcess;
        if (gameProgressData.CompletedQuestsData == null)
        {
            gameProgressData.CompletedQuestsData = new List<Quests.QuestData>();
        }
        for (int i = dataToProcess.LevelProgressDatum.Count - 1; i >= 0; --i)
        {
            var progressData = dataToProcess.LevelProgressDatum[i];
            if (!levelProgressKeysHashSet.Contains(progressData.levelKey))
            {
                Debug.Log("Remove unused key: " + progressData.levelKey);
                dataToProcess.LevelProgressDatum.RemoveAt(i);
            }
        }
        return dataToProcess;
    }

    public static void SaveGameData()
    {
        if (Exists)
        {
            SaveLoadFile.Save(Instance.gameSaveData);
        }
    }

    public static void SaveSessionProgress()
    {
        if (!Exists)
        {
            return;
        }

        // Marks the slot valid so SetSession restores it. Every field comes from live scene
        // objects, so this must run while the player and session exist.
        SessionProgressData.IsValid = true;
        SessionProgressData.ClassType = PlayerClass.MyType;
        SessionProgressData.Essence = PlayerLogic.PlayerInventory.Essence;

        SessionProgressData.HealthPotions = PlayerLogic.Player.PlayerInventory.HealthPotions;
        SessionProgressData.HealthPotionProgress = PlayerLogic.Player.PlayerInventory.HealthPotionProgress;
        SessionProgressData.WizardOils = PlayerLogic.Player.PlayerInventory.WizardOils;
        SessionProgressData.WizardOilProgress = PlayerLogic.Player.PlayerInventory.WizardOilProgress;

        SessionProgressData.TotalKills = PlayerLogic.Player.TotalKills;
        // Adds to the stored total instead of replacing it. ResetSessionTime runs only after all
        // fields are copied.
        SessionProgressData.TimeElapsed += GameSession.AreaTimeElapsed;
        SessionProgressData.TrialsCompleted = TrialArenaController.TrialsCompleted;
        SessionProgressData.AreasCompleted = GameSession.AreasCompleted;
        SessionProgressData.CurrentOverallLevel = GameSession.CurrentOverallLevel;
        SessionProgressData.HardMode = HardMode;

        // Cleared once and then appended by both the equipment loop and the weapon loop through
        // ProcessAndAddItemSaveData. Equipment entries come first, followed by each non-empty
        // weapon container.
        SessionProgressData.ItemSaveDatum.Clear();

        foreach (var equipment in PlayerLogic.Player.PlayerInventory.Equipment)
        {
            var equipmentSaveData = ProcessAndAddItemSaveData(equipment.BaseName, equipment.FullName, ItemSaveData.ItemSaveType.Equipment, equipment.ItemStats);

            equipmentSaveData.ImplicitAttack = equipment.ImplicitAttack;
            equipmentSaveData.ImplicitDefense = equipment.ImplicitDefense;
            equipmentSaveData.ImplicitHealth = equipment.ImplicitHealth;
            equipmentSaveData.ImplicitSpeed = equipment.ImplicitSpeed;
        }

        SessionProgressData.QuestDatum.Clear();
        foreach (var questData in Quests.QuestController.Quests)
        {
            SessionProgressData.QuestDatum.Add(questData.GetClone());
        }

        foreach (var weaponContainer in PlayerLogic.PlayerWeaponController.AvailableWeaponContainers)
        {
            if (!weaponContainer.IsEmpty)
            {
                var weapon = weaponContainer.WeaponPickUp;
                ProcessAndAddItemSaveData(weapon.BaseName, weapon.FullName, ItemSaveData.ItemSaveType.Weapon, weapon.ItemStats);
            }
        }

        SessionProgressData.PermanentSkillSaveDatum.Clear();
        foreach (var keyValuePair in PlayerLogic.Player.PlayerStats.PermanentPerkLevels)
        {
            // Perks at level -1 or below are left out. GuaranteedSelection records whether the
            // perk is in the guaranteed set.
            if (keyValuePair.Value > -1)
            {
                SessionProgressData.PermanentSkillSaveDatum.Add(new PermanentSkillSaveData
                {
                    MyType = keyValuePair.Key,
                    MyLevel = keyValuePair.Value,
                    GuaranteedSelection = PlayerLogic.Player.PlayerStats.GuaranteedSelectedPerks.Contains(keyValuePair.Key)
                });
            }
        }

        SessionProgressData.ChallengeOrbSaveDatum.Clear();
        foreach (var challengeOrbPickUpData in PlayerLogic.Player.PlayerStats.ChallengeOrbPickUpDatum)
        {
            SessionProgressData.ChallengeOrbSaveDatum.Add(
                new ChallengeOrbSaveData {
                    MyChallengeType = challengeOrbPickUpData.ChallengeOrbData.MyChallengeType,
                    MyChallengeBuff = challengeOrbPickUpData.ChallengeBuffData.MyChallengeBuff,
                    Purged = challengeOrbPickUpData.ChallengePurged,
                    Amount = challengeOrbPickUpData.BuffAmount
                }
            );
        }

        SessionProgressData.CompletedLevelKeys.Clear();
        foreach (var levelKey in GameSession.LevelsEntered)
        {
            SessionProgressData.CompletedLevelKeys.Add(new LevelSaveData {
                LevelKey = levelKey.name
            });
        }

        GameSession.ResetSessionTime();
        SaveGameData();

        // Copies the base stats and each perk bonus pair into a new entry and appends it to the
        // current slot's list. It returns the entry, which the equipment loop fills with implicit
        // values.
        ItemSaveData ProcessAndAddItemSaveData(string baseName, string fullName, ItemSaveData.ItemSaveType itemType, ItemStats itemStats)
        {
            ItemSaveData itemSaveData = new ItemSaveData
            {
                BaseName = baseName,
                FullName = fullName,
                ItemType = itemType,
                ItemLevel = itemStats.ItemLevel,
                MyItemRarity = itemStats.MyItemRarity,
                AttackBonus = itemStats.AttackBonus,
                DefenseBonus = itemStats.DefenseBonus,
                HealthBonus = itemStats.HealthBonus,
                SpeedBonus = itemStats.SpeedBonus,
                LuckBonus = itemStats.LuckBonus,
            };
            foreach (var perkBonus in itemStats.PerkBonuses)
            {
                itemSaveData.MyItemSkills.Add(new ItemSkillSaveData
                {
                    PerkType = perkBonus.Key,
                    PerkLevel = perkBonus.Value,
                });
            }
            SessionProgressData.ItemSaveDatum.Add(itemSaveData);
            return itemSaveData;
        }

        // Shown after the file is written and hidden by a delayed action after 5, with Instance
        // passed to StartAction.
        UI.GameUI.SaveProgressNotification.SetActive(true);
        DelayedActionController.StartAction(DisableNotification, 5, Instance);

        void DisableNotification()
        {
            UI.GameUI.SaveProgressNotification.SetActive(false);
        }
    }

    public static void ClearSessionProgress()
    {
        ClearSessionProgressData(SessionSaveSlotIndex, true);
    }

    public static void ClearSessionProgressData(int sessionIndex, bool save = true)
    {
        // The slot gets a new initialized object rather than being cleared field by field. Pass
        // save as false to batch several clears before one write, as the load path does.
        AllSessionProgressData[sessionIndex] = new SessionProgressData();
        AllSessionProgressData[sessionIndex].Initialize();
        if (save)
        {
            SaveGameData();
        }
    }

    /// <summary>
    /// Linear search by equip perk type. Returns null with no instance, or after logging an error
    /// when the type has no asset.
    /// </summary>
    public static PerkDataEquip GetEquipPerkData(PerkDataEquip.EquipPerkType equipPerkType)
    {
        if (!Exists)
        {
            return null;
        }
        foreach (var perkData in PerkDataEquip)
        {
            if (equipPerkType == perkData.myEquipPerkType)
            {
                return perkData;
            }
        }
        Debug.LogError($"Perk equip data not found for {equipPerkType}!");
        return null;
    }

    /// <summary>
    /// Same lookup as GetEquipPerkData, for permanent perk types.
    /// </summary>
    public static PerkDataPermanent GetPermanentPerkData(PerkDataPermanent.PermanentPerkType perkTypePermanent)
    {
        if (!Exists)
        {
            return null;
        }
        foreach (var perkData in PerkDataPermanent)
        {
            if (perkTypePermanent == perkData.MyPermanentPerkType)
            {
                return perkData;
            }
        }
        Debug.LogError($"Permanent perk data not found for {perkTypePermanent}!");
        return null;
    }

    /// <summary>
    /// Finds the panel manager in the scene on first use and caches it. While none is found it
    /// searches again on every access. This getter reads Instance without checking Exists.
    /// </summary>
    public static Michsky.UI.Dark.MainPanelManager MainPanelManager {
        get {
            if (Instance.mainPanelManager != null)
            {
                return Instance.mainPanelManager;
            }
            return Instance.mainPanelManager = FindObjectOfType<Michsky.UI.Dark.MainPanelManager>();          
        }
    }
    private Michsky.UI.Dark.MainPanelManager mainPanelManager;

    /// <summary>
    /// Either target is optional and each is set only when given. The icon is read from the lookup
    /// result, so the perk type must have an asset.
    /// </summary>
    public static void SetEquipPerkSprite(PerkDataEquip.EquipPerkType equipPerkType, UnityEngine.UI.Image image = null, Material material = null)
    {
        var sprite = GetEquipPerkData(equipPerkType).Icon;
        if (image != null)
        {
            image.sprite = sprite;
        }
        if (material != null)
        {
            material.mainTexture = sprite.texture;
        }
    }

    /// <summary>
    /// Same as SetEquipPerkSprite, for permanent perks.
    /// </summary>
    public static void SetPermanentPerkSprite(PerkDataPermanent.PermanentPerkType permanentPerkType, UnityEngine.UI.Image image = null, Material material = null)
    {
        var sprite = GetPermanentPerkData(permanentPerkType).Icon;
        if (image != null)
        {
            image.sprite = sprite;
        }
        if (material != null)
        {
            material.mainTexture = sprite.texture;
        }
    }
}
