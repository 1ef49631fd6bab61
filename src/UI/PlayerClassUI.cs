/*
 * Runs the modal class selection screen as a singleton. Activate locks other canvas groups, shows
 * the root and fills pooled class tabs from all class data with progress icons. It also stores the
 * confirm and close callbacks and starts a fade-in that Update advances using unscaled time.
 * Selecting a tab fills the detail panel with perks, stats, weapon, ability and description, and
 * confirming runs the callback and sets the global player class. Deactivate, called directly or by
 * the back input, undoes the locking, hides the root and invokes the close callback. Both are
 * guarded by the activated flag, so repeated calls do nothing.
 */
using System;
using UnityEngine;
using SceneLogic;
using TMPro;
using UnityEngine.UI;
using UnityEngine.InputSystem;
using static PlayerClassData;

namespace UI
{
    public class PlayerClassUI : ProtectedSingletonBehavior<PlayerClassUI>
    {
        [SerializeField] private CanvasGroup canvasGroup;
        /// <summary>
        /// Made non-interactive and non-raycast-blocking while the screen is open, and restored on
        /// close.
        /// </summary>
        [SerializeField] private CanvasGroup[] canvasGroupsToLock;
        [SerializeField] private Transform rootTransform;
        [SerializeField] private Transform classTabTransform;
        [SerializeField] private TextMeshProUGUI levelText;
        [SerializeField] private TextMeshProUGUI descriptionText;
        [SerializeField] private TextMeshProUGUI essenceText;
        [SerializeField] private TextMeshProUGUI difficultyText;
        [SerializeField] private StatTab healthTab;
        [SerializeField] private StatTab defenseTab;
        [SerializeField] private StatTab attackTab;
        [SerializeField] private StatTab luckTab;
        [SerializeField] private StatTab speedTab;
        [SerializeField] private StatTab startingWeaponTab;
        [SerializeField] private StatTab specialAbilityTab;
        [SerializeField] private Sprite unarmedSprite;
        [SerializeField] private SpecialAbilityTooltip specialAbilityTooltip;
        [SerializeField] private InputActionReference backInputActionReference;

        /// <summary>
        /// Holds the class tabs; it receives the remembered selection and becomes the active group
        /// on open.
        /// </summary>
        [SerializeField] private SelectableGroup classTabSelectableGroup;
        /// <summary>
        /// Spans the whole screen; Update confines selection to it while the screen is open.
        /// </summary>
        [SerializeField] private SelectableGroup allSelectableGroup;

        private PerkTab[] perkTabPool;
        private ClassTab[] classTabPool;

        /// <summary>
        /// Cleared on deactivate, whereas closeAction is kept until the next activation replaces
        /// it.
        /// </summary>
        private Action confirmChoiceAction;
        private Action closeAction;

        private const float FadeTime = 0.33f;
        /// <summary>
        /// -1 means no fade is running; values from 0 up to FadeTime are seconds into the fade.
        /// </summary>
        private float currentFadeTime = -1f;
        private bool activated;


        /// <summary>
        /// Reads false when no instance exists, so callers need no separate instance check.
        /// </summary>
        public static bool Activated => Exists && Instance.activated;


        protected override void ProcessAwake()
        {
            // Both selectable groups are populated once from their transforms at awake.
            classTabSelectableGroup.PopulateGroup(classTabTransform, true);
            allSelectableGroup.PopulateGroup(rootTransform, true);
            
            classTabPool = GetComponentsInChildren<ClassTab>(true);
            perkTabPool = GetComponentsInChildren<PerkTab>(true);

            // The back action is enabled here; its static handler is subscribed here and removed
            // in ProcessDestroy.
            backInputActionReference.action.Enable();
            backInputActionReference.action.performed += OnGoBack;
        }
        protected override void ProcessDestroy()
        {
            backInputActionReference.action.performed -= OnGoBack;
        }

        private void Update()
        {
            if (!activated)
                return;

            allSelectableGroup.ConfineSelectableToGroup();
            
            if (currentFadeTime > -1)
            {
                // Unscaled time keeps the fade moving even when the time scale is zero.
                currentFadeTime += Time.unscaledDeltaTime;
                // For example, 0.165 s in gives alpha 0.5; once past 0.33 s alpha is pinned to 1
                // and the fade is marked finished.
                canvasGroup.alpha = Mathf.Lerp(0, 1, currentFadeTime / FadeTime);
                if (currentFadeTime > FadeTime)
                {
                    canvasGroup.alpha = 1;
                    currentFadeTime = -1;
                }
            }
        }

        private static void OnGoBack(InputAction.CallbackContext context)
        {
            // Back is ignored while a scene transition is fading in or while the screen is closed.
            if (context.performed && !SceneTransition.FadingIn && Activated)
            {
                Deactivate();
            }
        }

        public static void Activate(Action onConfirmChoice, Action onClose, bool hardModeEssence)
        {
            if (Exists)
                Instance.DoActivate(onConfirmChoice, onClose, hardModeEssence);
        }
        private void DoActivate(Action onConfirmChoice, Action onClose, bool hardModeEssence)
        {
            // A second activation while open is ignored, so the callbacks from the first call are
            // kept.
            if (activated)
                return;
            
            // Registered with WindowManager here and removed again in DoDeactivate.
            WindowManager.AddOverrideWindowToClose(gameObject);
            activated = true;

            closeAction = onClose;
            
            levelText.text = $"{Global.MetaProgressData.GetLevel()}";
            // hardModeEssence picks both the essence count shown and the difficulty label.
            essenceText.text = $"{(hardModeEssence ? Global.HardStoredEssence : Global.NormalStoredEssence)}";
            difficultyText.text = hardModeEssence ? "<color=#FF7255>Path of Torment" : "<color=lightblue>Path of Absolution";
            
            foreach (var group in canvasGroupsToLock)
            {
                group.interactable = false;
                group.blocksRaycasts = false;
            }
            
            rootTransform.gameObject.SetActive(true);
            // Releases every perk and class tab so GetClassTab fills the pool from the front.
            DisableAllTabs();

            // Starting at 0 begins the fade that Update advances.
            currentFadeTime = 0f;
            // Tabs follow the order of AllPlayerClassData; if classes outnumber pooled tabs,
            // GetClassTab returns null and the next line throws.
            foreach (var classData in AllPlayerClassData)
            {
                var classTab = GetClassTab();
                classTab.PlayerClassData = classData;
                // Enigma class data is reset each time the screen opens.
                if (classData.MyType == PlayerClassType.Enigma)
                    classData.ResetClass();
                
                string tabName = classData.name;
                // The NEW tag shows once; clearing the flag means the next opening shows the plain
                // name.
                if (classData.JustUnlocked)
                {
                    tabName += $" <color=#50D0D0>(NEW!)</color>";
                    classData.JustUnlocked = false;
                }
                classTab.NameText.text = tabName;
                
                // Classes with no progress entry leave these icons and texts as they were on the
                // reused tab.
                if (Global.MetaProgressData.ClassProgress.TryGetValue(classData.MyType, out var classProgress))
                {
                    classTab.NormalClearIcon.SetActive(classProgress.ClearNormal);
                    classTab.NormalClearParticles.SetActive(classProgress.ClearNormalFull);
                    classTab.HardClearIcon.SetActive(classProgress.ClearHard);
                    classTab.HardClearParticles.SetActive(classProgress.ClearHardFull);
                    // Round counts show only when above 1; e.g. a best round of 1 hides the text.
                    classTab.NormalRoundsText.gameObject.SetActive(classProgress.HighestRoundNormal > 1);
                    classTab.NormalRoundsText.text = $"{classProgress.HighestRoundNormal}";
                    classTab.HardRoundsText.gameObject.SetActive(classProgress.HighestRoundHard > 1);
                    classTab.HardRoundsText.text = $"{classProgress.HighestRoundHard}";
                }

                classTab.OnSelectAction = SelectClassTab;
                // Locked classes can still be selected to show their details, but they get no
                // confirm action and a grey name.
                if (classData.IsUnlocked)
                    classTab.OnConfirmAction = ConfirmClassTab;
                else
                    classTab.NameText.color = Color.grey;

                // The current class's tab is highlighted and remembered as the group's selection
                // before SetActiveGroup focuses the group.
                if (Global.PlayerClass == classData)
                {
                    classTab.SetSelectHighlight(true);
                    classTabSelectableGroup.SetLastActiveSelectable(classTab.MortalSelectable);
                }
            }

            confirmChoiceAction = onConfirmChoice;
            classTabSelectableGroup.SetActiveGroup();
        }

        public static void Deactivate()
        {
            if (Exists)
                Instance.DoDeactivate();
        }
        private void DoDeactivate()
        {
            if (!activated)
                return;
            
            // Reverses DoActivate. activated is cleared before closeAction runs, so the callback
            // sees the screen closed and can open it again.
            WindowManager.RemoveOverrideWindowToClose(gameObject);
            rootTransform.gameObject.SetActive(false);
            confirmChoiceAction = null;
            
            foreach (var group in canvasGroupsToLock)
            {
                group.interactable = true;
                group.blocksRaycasts = true;
            }
            
            activated = false;
            closeAction?.Invoke();
        }
        
        private void DisableAllTabs()
        {
            foreach (var perkTab in perkTabPool)
            {
                perkTab.gameObject.SetActive(false);
            }
            
            foreach (var classTab in classTabPool)
            {
                classTab.gameObject.SetActive(false);
            }
        }


        /// <summary>
        /// Runs the stored confirm callback before setting the global class, then blocks this
        /// screen's input and class buttons; it doesn't close the screen itself.
        /// </summary>
        private void ConfirmClassTab(PlayerClassData classData)
        {
            confirmChoiceAction?.Invoke();
            Global.PlayerClass = classData;
            
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
            classTabSelectableGroup.EnableAllButtons(false);
        }
        
        
        /// <summary>
        /// Fills the detail panel for a class. Perk tabs come first for innate equip perks and then
        /// for starting passive perks, followed by stats, weapon, ability, and either the best
        /// levels or the unlock text.
        /// </summary>
        private void SelectClassTab(PlayerClassData classData)
        {
            // Does nothing while Global doesn't exist.
            if (!Global.Exists)
                return;
            
            // Only perk tabs are released here; the class tabs stay as built.
            foreach (var perkTab in perkTabPool)
            {
                perkTab.gameObject.SetActive(false);
            }
            
            foreach (var equipPerkData in classData.InnateEquipPerks)
            {
                var perkTab = GetPerkTab();
                // When perks outnumber the pool, GetPerkTab logs an error and the extra perks are
                // skipped.
                if (perkTab == null)
                    continue;

                perkTab.PerkType = equipPerkData.myEquipPerkType;
                Global.SetEquipPerkSprite(equipPerkData.myEquipPerkType, perkTab.PerkImage);

                ContextDisplay.SetAnyNameText(perkTab.TitleText, $"{equipPerkData.name}", 0, 0);
                perkTab.SetBorderAndTextColor();
            }
            
            foreach (var startingPerkData in classData.StartingPassivePerks)
            {
                var perkTab = GetPerkTab();
                if (perkTab == null)
                    continue;

                perkTab.PermanentPerkType = startingPerkData.PassivePerk.MyPermanentPerkType;
                // The starting level is stored on the tab and also shown through its level text.
                perkTab.PassivePerkAddValue = startingPerkData.StartingLevel;
                Global.SetPermanentPerkSprite(startingPerkData.PassivePerk.MyPermanentPerkType, perkTab.PerkImage);

                perkTab.TitleText.text = $"{perkTab.PermanentPerkType}";
                perkTab.SetLevelText(perkTab.PassivePerkAddValue);
                ContextDisplay.SetAnyNameText(perkTab.TitleText, startingPerkData.PassivePerk.name, startingPerkData.StartingLevel, 0);
                perkTab.SetBorderAndTextColor();
            }

            StatsUI.SetStatText(classData.Health, classData.Health, healthTab.ValueText, false);
            StatsUI.SetStatText(classData.Attack, classData.Attack, attackTab.ValueText, false);
            StatsUI.SetStatText(classData.Speed, classData.Speed, speedTab.ValueText, false);
            StatsUI.SetStatText(classData.Luck, classData.Luck, luckTab.ValueText, false);
            StatsUI.SetStatText(classData.Defense, classData.Defense, defenseTab.ValueText, false);

            // A class with no starting weapon shows the unarmed sprite and "Unarmed".
            startingWeaponTab.TitleIcon.sprite = classData.StartingWeapon ? classData.StartingWeapon.UIIcon : unarmedSprite;
            startingWeaponTab.TitleText.text = classData.StartingWeapon ? classData.StartingWeapon.name : "Unarmed";

            // Without a special ability the icon and title are cleared, and the tooltip gets null.
            specialAbilityTab.TitleIcon.sprite = classData.SpecialAbility ? classData.SpecialAbility.Icon : null;
            specialAbilityTab.TitleText.text = classData.SpecialAbility ? classData.SpecialAbility.name : null;
            specialAbilityTooltip.SpecialAbilityData = classData.SpecialAbility;

            // Without a progress entry, both best lines read level 0.
            bool hasMetaProgress = Global.MetaProgressData.ClassProgress.TryGetValue(classData.MyType, out var classProgressData);
            string normalString = $"Absolution Best: Level {(hasMetaProgress ? classProgressData.HighestLevelNormal : 0)}";
            string hardString = $"Torment Best: Level {(hasMetaProgress ? classProgressData.HighestLevelHard : 0)}";
            
            string unlockString = $"Unlock this class at level <color=red>{classData.LevelUnlocked}</color>";
            if (!string.IsNullOrEmpty(classData.UnlockDescription))
                unlockString += $"\n{classData.UnlockDescription}";
            
            string displayText = $"{classData.Description}" + 
                                 $"\n--\n" +
                                 $"<color=lightblue>{normalString}\n" + 
                                 $"<color=#FF7255>{hardString}";
            // Locked classes show the unlock level plus any unlock description in place of the
            // description and best levels.
            descriptionText.text = classData.IsUnlocked ? displayText : unlockString;
        }


        /// <summary>
        /// Same pooling rule as GetClassTab: it activates and returns the first inactive perk tab,
        /// or logs an error and returns null when all are in use.
        /// </summary>
        private PerkTab GetPerkTab()
        {
            foreach (var tab in perkTabPool)
            {
                if (tab.gameObject.activeSelf)
                    continue;

                tab.gameObject.SetActive(true);
                return tab;
            }
            
            Debug.LogError("Not enough perk tabs!");
            return null;
        }
        private ClassTab GetClassTab()
        {
            foreach (var tab in classTabPool)
            {
                if (tab.gameObject.activeSelf)
                    continue;

                tab.gameObject.SetActive(true);
                return tab;
            }
            
            Debug.LogError("Not enough class tabs!");
            return null;
        }
    }
}
