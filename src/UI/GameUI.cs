/*
 * Runs the per-frame menu input loop for gameplay: it toggles the main, stats and progress
 * screens, closes open pause menus and hides the whole HUD on request. The gameplay canvas is
 * switched off while a full-screen menu is shown and back on as menus close. The main menu's panel
 * index and any override window block several of these toggles. Other code can set
 * UpdateDurabilityUINextFrame to have the equipment slots redrawn once at the next Update. The
 * HUD-hide check runs last, so it overrides canvas changes made earlier in the same frame.
 */
using Michsky.UI.Dark;
using PlayerLogic;
using UnityEngine;

namespace UI
{
    public class GameUI : ProtectedSingletonBehavior<GameUI>
    {
        [SerializeField] private GameObject[] pauseMenus = null;
        [SerializeField] private Canvas gameplayCanvas = null;
        [SerializeField] private Canvas mainMenuUI = null;
        [SerializeField] private MainPanelManager mainPanelManager = null;
        [SerializeField] private GameObject saveProgress = null;
        [SerializeField] private GameObject levelLoadingIndicator = null;

        /// <summary>
        /// These accessors read Instance without a check, so they need the singleton to exist.
        /// </summary>
        static public Canvas MainMenuUI
        {
            get { return Instance.mainMenuUI; }
        }

        static public GameObject SaveProgressNotification
        {
            get { return Instance.saveProgress; }
        }
        
        static public GameObject LevelLoadingIndicator
        {
            get { return Instance.levelLoadingIndicator; }
        }

        bool firstTimeCloseMainMenu = false;

        public bool HideUI { get; private set; }

        /// <summary>
        /// Other code sets this to request one slot refresh. Update consumes and clears it, so
        /// several requests in one frame cause a single redraw.
        /// </summary>
        public static bool UpdateDurabilityUINextFrame { get; set; }

        static private bool CloseMenuPressed => InputManager.OnButtonDown(InputManager.CloseMenu, true);

        static private bool MainMenuKeyPressed => InputManager.OnButtonDown(InputManager.MainMenu, true);
        static private bool StatsKeyPressed => InputManager.OnButtonDown(InputManager.StatsScreen, true);
        static private bool ProgressKeyPressed => InputManager.OnButtonDown(InputManager.ProgressScreen, true);

        protected override void ProcessAwake()
        {
            UpdateDurabilityUINextFrame = false;
            // The main menu stays active from here until the first Update hides it.
            MainMenuUI.gameObject.SetActive(true);
        }

        protected override void ProcessStart()
        {
            mainPanelManager.QualityManager.Init();

            if (Global.SessionProgressData.IsValid == false)
            {
                PotionUI.UpdateHealthPotionFill(0);
                PotionUI.UpdateWizardOilFill(0);
            }
            else
            {
                PotionUI.UpdateHealthPotionFill(Global.SessionProgressData.HealthPotionProgress);
                PotionUI.UpdateWizardOilFill(Global.SessionProgressData.WizardOilProgress);
            }
        }

        void Update()
        {
            if (!firstTimeCloseMainMenu)
            {
                // Being active until this first Update lets the menu's components receive their
                // Unity activation callbacks before the menu is hidden.
                MainMenuUI.gameObject.SetActive(false);
                firstTimeCloseMainMenu = true;
            }

            // The combo HUD shows only when no pause menu other than the main menu is open, the
            // player is alive and the main menu sits on its first panel (index 0 or below).
            ComboObjectiveHUD.EnableCanvas(!AnyPauseExcept(mainMenuUI.gameObject) && Player.IsDead == false && mainPanelManager.currentPanelIndex < 1);

            // While pausing is disallowed, no menu key or close key is handled.
            if (TimeScaleController.DoNotAllowPause == false)
            {
                CheckForMainMenu();
                CheckForStatsMenu();
                CheckForProgressMenu();

                // With the main menu open, the close key works only from its first panel and with
                // no override window. With the main menu closed, the close key shuts any open
                // pause menus.
                if (CloseMenuPressed)
                {
                    if (MainMenuUI.gameObject.activeInHierarchy)
                    {
                        if (mainPanelManager.currentPanelIndex <= 0)
                        {
                            if (WindowManager.HasOverrideWindow() == false)
                            {
                                ClosePauseMenus();
                            }
                        }
                    }
                    else
                    {
                        ClosePauseMenus();
                    }
                }
            }

            if (UpdateDurabilityUINextFrame)
            {
                EquipmentSlotUI.UpdateWeaponAndEquipmentSlots();
                UpdateDurabilityUINextFrame = false;
            }

            CheckForHudEnable();
        }

        public static void ClosePauseMenus()
        {
            if (Instance)
            {
                Instance.DoClosePauseMenus();
            }
        }

        void DoClosePauseMenus()
        {
            // Re-enables the gameplay canvas for each open menu it shuts. It turns off the move
            // button prompts whether or not any menu was open.
            foreach (var menu in pauseMenus)
            {
                if (menu.gameObject.activeInHierarchy)
                {
                    menu.SetActive(false);
                    Instance.gameplayCanvas.enabled = true;
                }
            }

            ComboObjectiveHUD.ActivateMoveButtonPrompts(false);
        }

        public static bool AnyPauseExcept(GameObject exceptionGameObject)
        {
            // Returns false when no instance exists.
            return Instance && Instance.HasAnyPauseExcept(exceptionGameObject);
        }

        bool HasAnyPauseExcept(GameObject exceptionGameObject)
        {
            if (Exists == false)
            {
                return false;
            }

            foreach (var menu in pauseMenus)
            {
                if (menu != exceptionGameObject && menu.gameObject.activeInHierarchy)
                {
                    return true;
                }
            }

            return false;
        }

        public static bool AnyInteractableMenu()
        {
            return Instance && Instance.HasAnyInteractableMenu();
        }

        /// <summary>
        /// Works like HasAnyPauseExcept with no exception, except that a shown game-over screen
        /// also counts.
        /// </summary>
        bool HasAnyInteractableMenu()
        {
            if (GameOverUI.Active)
            {
                return true;
            }

            foreach (var menu in pauseMenus)
            {
                if (menu.gameObject.activeInHierarchy)
                {
                    return true;
                }
            }

            return false;
        }

        public static void EnableGameplayCanvas(bool enable)
        {
            if (Instance)
            {
                Instance.gameplayCanvas.enabled = enable;
            }
        }

        void CheckForProgressMenu()
        {
            if (!ProgressKeyPressed)
            {
                return;
            }

            if (mainPanelManager.currentPanelIndex > 0 || WindowManager.HasOverrideWindow())
            {
                return;
            }

            // Opening the screen first shuts the other pause menus, while closing it leaves them
            // alone. The canvas then mirrors the screen's new state.
            if (!ProgressUI.Active)
            {
                ClosePauseMenus();
            }

            ProgressUI.Activate(!ProgressUI.Active);
            gameplayCanvas.enabled = !ProgressUI.Active;
        }

        void CheckForStatsMenu()
        {
            if (!StatsKeyPressed)
            {
                return;
            }

            if (mainPanelManager.currentPanelIndex > 0 || WindowManager.HasOverrideWindow())
            {
                return;
            }

            // Follows the same pattern as the progress screen: other menus are shut only when
            // opening, and the canvas mirrors the result.
            if (!StatsUI.Active)
            {
                ClosePauseMenus();
            }

            StatsUI.Activate(!StatsUI.Active);
            gameplayCanvas.enabled = !StatsUI.Active;
        }

        void CheckForMainMenu()
        {
            if (!MainMenuKeyPressed)
            {
                return;
            }

            // If any other pause menu is open, the key only closes menus and the main menu is not
            // toggled this frame.
            if (AnyPauseExcept(MainMenuUI.gameObject))
            {
                ClosePauseMenus();
                return;
            }

            if (!GameOverUI.Active)
            {
                if (mainPanelManager.currentPanelIndex <= 0)
                {
                    if (WindowManager.HasOverrideWindow() == false)
                    {
                        // Toggles the main menu, then sets the canvas and move button prompts to
                        // match its new state.
                        MainMenuUI.gameObject.SetActive(!MainMenuUI.gameObject.activeInHierarchy);
                        gameplayCanvas.enabled = !MainMenuUI.gameObject.activeInHierarchy;

                        ComboObjectiveHUD.ActivateMoveButtonPrompts(MainMenuUI.gameObject.activeInHierarchy);
                    }
                }
            }
        }

        void CheckForHudEnable()
        {
            if (InputManager.OnButtonDown(InputManager.HideUi, true))
            {
                HideUI = !HideUI;
                gameplayCanvas.enabled = !HideUI;
                MainMenuUI.enabled = !HideUI;
            }

            // Forcing both canvases off every frame while hidden undoes any menu code that
            // re-enabled the gameplay canvas earlier in this Update.
            if (HideUI)
            {
                gameplayCanvas.enabled = false;
                MainMenuUI.enabled = false;
            }
        }
    }
}
