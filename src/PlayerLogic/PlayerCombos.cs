/*
 * Scene singleton that exposes the combo assets through static accessors and keeps the static
 * history of performed combo actions. AddComboAction appends actions and stamps each one with the
 * current weapon style. ClearComboActions empties the history, and events announce each addition
 * and clear. Queries test the history against every combo asset loaded from Resources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PlayerLogic
{
    public class PlayerCombos : ProtectedSingletonBehavior<PlayerCombos>
    {
        [SerializeField] private PlayerComboData kickThrust;
        [SerializeField] private PlayerComboData bashSwing;
        [SerializeField] private PlayerComboData whirlwindSwing;
        [SerializeField] private PlayerComboData hurricane;
        [SerializeField] private PlayerComboData tempest;
        [SerializeField] private PlayerComboData whirlingDervish;
        [SerializeField] private PlayerComboData heavyMetal;
        [SerializeField] private PlayerComboData halfMoon;
        [SerializeField] private PlayerComboData sinnersReprieve;
        [SerializeField] private PlayerComboData doubleStrike;
        [SerializeField] private PlayerComboData godHand;
        [SerializeField] private PlayerComboData eyeOfTheStorm;
        [SerializeField] private PlayerComboData spellweave;
        [SerializeField] private PlayerComboData fullMoon;

        /// <summary>
        /// Each accessor returns null when no instance exists.
        /// </summary>
        public static PlayerComboData KickThrust => Instance ? Instance.kickThrust : null;
        public static PlayerComboData BashSwing => Instance ? Instance.bashSwing : null;
        public static PlayerComboData WhirlwindSwing => Instance ? Instance.whirlwindSwing : null;
        public static PlayerComboData Hurricane => Instance ? Instance.hurricane : null;
        public static PlayerComboData Tempest => Instance ? Instance.tempest : null;
        public static PlayerComboData DoubleStrike => Instance ? Instance.doubleStrike : null;
        public static PlayerComboData WhirlingDervish => Instance ? Instance.whirlingDervish : null;
        public static PlayerComboData HeavyMetal => Instance ? Instance.heavyMetal : null;
        public static PlayerComboData HalfMoon => Instance ? Instance.halfMoon : null;
        public static PlayerComboData SinnersReprieve => Instance ? Instance.sinnersReprieve : null;
        public static PlayerComboData GodHand => Instance ? Instance.godHand : null;
        public static PlayerComboData EyeOfTheStorm => Instance ? Instance.eyeOfTheStorm : null;
        public static PlayerComboData Spellweave => Instance ? Instance.spellweave : null;
        public static PlayerComboData FullMoon => Instance ? Instance.fullMoon : null;

        /// <summary>
        /// Shared by every query, and temporarily shortened inside PlayerComboData.ComboPerformed.
        /// </summary>
        public static List<ComboAction> ComboActions { get; } = new List<ComboAction>();
        public static PlayerComboData[] AllCombos { get; private set; } = null;

        public static event Action<ComboAction> AddComboActionEvent = delegate { };
        public static event Action ClearComboActionsEvent = delegate { };

        public static ComboAction.BaseActionType LastComboAction
        {
            get
            {
                if (ComboActions.Count >= 1)
                {
                    // Returns None when the history is empty.
                    return ComboActions[^1].BaseAction;
                }

                return ComboAction.BaseActionType.None;
            }
        }

        [RuntimeInitializeOnLoadMethod]
        private static void RuntimeInitializeOnLoad()
        {
            // Empties the static history at runtime load so it starts clean.
            ClearComboActions();
        }

        protected override void ProcessAwake()
        {
            ClearComboActions();

            if (AllCombos == null)
            {
                // Loaded only once. Sorting by descending setup length means longer combos are
                // checked first, which PriorityComboPerformed relies on.
                AllCombos = Resources.LoadAll<PlayerComboData>("PlayerComboData").OrderByDescending(c => c.ComboSetup.Length).ToArray();
            }
        }

        public static void AddComboAction(ComboAction comboAction)
        {
            WeaponContainer weaponContainer = PlayerWeaponController.EquippedWeaponContainer;

            // Projectile weapons count as Staff, other weapons as Melee, and no weapon as Unarmed.
            // The style is overwritten on every action added.
            if (weaponContainer.Equipped)
            {
                comboAction.WeaponStyle = weaponContainer.ProjectileWeapon ? ComboAction.WeaponStyleType.Staff : ComboAction.WeaponStyleType.Melee;
            }
            else
            {
                comboAction.WeaponStyle = ComboAction.WeaponStyleType.Unarmed;
            }

            ComboActions.Add(comboAction);
            AddComboActionEvent(comboAction);
        }

        public static void ClearComboActions()
        {
            bool empty = ComboActions.Count < 1;

            ComboActions.Clear();

            // The clear event fires only when something was actually removed.
            if (!empty)
            {
                ClearComboActionsEvent();
            }
        }

        public static bool ComboReady(PlayerComboData comboData, ComboAction.BaseActionType finisher = ComboAction.BaseActionType.Attack)
        {
            // True only if comboData is among the loaded combos, its finisher base action equals
            // the requested one, and its setup is ready against the current history.
            foreach (PlayerComboData otherComboData in AllCombos)
            {
                if (finisher == otherComboData.ComboFinisher.BaseAction && otherComboData.ComboSetupReady(ComboActions))
                {
                    if (otherComboData == comboData)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public static bool PriorityComboPerformed(PlayerComboData comboData, bool checkFirstPerformed = false)
        {
            foreach (PlayerComboData otherComboData in AllCombos)
            {
                if (otherComboData.ComboPerformed(ComboActions))
                {
                    // With checkFirstPerformed set and a non-empty setup, the first performed
                    // combo in longest-first order decides the result. A longer combo ending with
                    // the same actions therefore takes precedence.
                    if (checkFirstPerformed && comboData.ComboSetup.Length > 0)
                    {
                        return otherComboData == comboData;
                    }
                    
                    
                    // Without priority checking, any performed combo equal to comboData gives
                    // true.
                    if (otherComboData == comboData)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
