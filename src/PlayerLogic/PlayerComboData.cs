/*
 * Defines one combo as an asset: a sequence of setup actions followed by a finisher, optionally
 * gated by unlock data. The matchers compare a history of performed actions against that sequence.
 * A setup entry whose sub-action or weapon style is None matches any value there. The class also
 * builds tooltips and rich-text or sprite strings for the UI, highlighting how much of the combo
 * the current history already matches. The two static buffers are shared by every instance, so
 * each call overwrites the result of the previous call on any combo.
 */
using ChallengeOrbs;
using PlayerActionLogic;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace PlayerLogic
{
    [CreateAssetMenu(menuName = "Game Data/Player Combo Data")]
    public class PlayerComboData : ScriptableObject
    {
        private static StringBuilder stringBuilder = new StringBuilder();
        /// <summary>
        /// Reused by GetFullComboSetup; callers must copy the returned list if they need it past
        /// the next call.
        /// </summary>
        private static List<ComboAction> fullComboSetup = new List<ComboAction>();

        public UnlockData UnlockData;
        public Sprite Icon;
        public ComboAction[] ComboSetup;
        public ComboAction ComboFinisher;



        public Sprite GetIcon()
        {
            // Falls back to the unlock icon, and returns null when neither exists.
            if (Icon)
            {
                return Icon;
            }
            else if (!UnlockData)
            {
                return null;
            }

            return UnlockData.Icon;
        }

        public List<ComboAction> GetFullComboSetup()
        {
            fullComboSetup.Clear();

            fullComboSetup.AddRange(ComboSetup);
            fullComboSetup.Add(ComboFinisher);

            return fullComboSetup;
        }

        public string GetUnlockTooltip()
        {
            if (UnlockData)
            {
                // Returns null for combos without unlock data.
                return UnlockData.GetName() + "\n" + GetComboText() + "\n" + UnlockData.Description;
            }

            return null;
        }

        public string GetComboListTooltip()
        {
            string comboText = GetComboText();
            string descriptionText = UnlockData ? UnlockData.Description : string.Empty;
            // The extra line break is added only when a description exists, so the pin hint never
            // follows a blank line.
            string lineBreak = descriptionText.Length > 0 ? "\n" : "";

            return $"{comboText}\n{descriptionText}{lineBreak}<color=grey>Select this combo to pin it.</color>";
        }

        public bool ContainsCombo(PlayerComboData comboData)
        {
            // Returns true when comboData's full sequence, setup plus finisher, is a prefix of
            // this combo's setup. For a setup of Attack, Attack, Kick and another combo of setup
            // Attack with finisher Attack, both entries match the first two steps. The length
            // check keeps the finisher index inside this setup.
            if (comboData == this || comboData.ComboSetup.Length >= ComboSetup.Length)
            {
                return false;
            }

            int checkedSetupIndex;

            for (checkedSetupIndex = 0; checkedSetupIndex < comboData.ComboSetup.Length; checkedSetupIndex++)
            {
                if (!PerformedActionMatchesSetup(comboData.ComboSetup[checkedSetupIndex], ComboSetup[checkedSetupIndex]))
                {
                    return false;
                }
            }

            return PerformedActionMatchesSetup(comboData.ComboFinisher, ComboSetup[checkedSetupIndex]);
        }

        /// <summary>
        /// Combos without unlock data are always available.
        /// </summary>
        private bool ComboUnlocked => !UnlockData || UnlockData.IsUnlocked();

        public bool ComboSetupReady(List<ComboAction> actionsPerformed)
        {
            // An empty setup is never "ready"; ComboPerformed handles that case itself.
            if (!ComboUnlocked || actionsPerformed.Count < ComboSetup.Length || ComboSetup.Length < 1)
            {
                return false;
            }

            int setupCount = 1;

            // Walks the history backwards against the setup from its end. For a setup of Attack,
            // Kick and a history of Bash, Attack, Kick, the Kick and Attack entries match and the
            // loop stops before Bash, so actions older than the setup are ignored.
            for (int i = actionsPerformed.Count - 1; i >= 0; i--)
            {
                ComboAction action = actionsPerformed[i];
                ComboAction actionSetup = ComboSetup[^setupCount];

                if (!PerformedActionMatchesSetup(action, actionSetup))
                {
                    return false;
                }

                setupCount++;

                if (setupCount > ComboSetup.Length)
                {
                    break;
                }
            }

            return true;
        }

        public bool ComboPerformed(List<ComboAction> actionsPerformed)
        {
            if (!ComboUnlocked || actionsPerformed.Count < 1)
            {
                return false;
            }

            ComboAction lastAction = actionsPerformed[^1];

            // The last action is removed so the remaining history can be tested as the setup. It
            // is put back before returning, because the list is shared.
            actionsPerformed.RemoveAt(actionsPerformed.Count - 1);

            // Combos with no setup count as ready, so only the finisher has to match.
            bool setupReady = ComboSetupReady(actionsPerformed) || ComboSetup.Length < 1;

            actionsPerformed.Add(lastAction);

            return setupReady && PerformedActionMatchesSetup(lastAction, ComboFinisher);
        }

        private Color GetPaletteColor(ComboAction.BaseActionType baseActionType, bool active)
        {
            Color color = Color.white;

            switch (baseActionType)
            {
                case ComboAction.BaseActionType.Kick:
                    color = ColorPaletteData.GetUIColor(ColorPaletteData.ColorPaletteType.Blood);
                    break;
                case ComboAction.BaseActionType.Attack:
                    color = ColorPaletteData.GetUIColor(ColorPaletteData.ColorPaletteType.Enemy);
                    break;
                case ComboAction.BaseActionType.Bash:
                    color = ColorPaletteData.GetUIColor(ColorPaletteData.ColorPaletteType.Accent);
                    break;
                case ComboAction.BaseActionType.Ability:
                    color = ColorPaletteData.GetUIColor(ColorPaletteData.ColorPaletteType.Special);
                    break;
            }

            // Active nodes are brightened to 1.5x and inactive ones dimmed to 0.25x.
            // BaseActionType None keeps white as its base.
            color *= active ? 1.5f : .25f;

            return color;
        }

        public string GetComboText(bool useIcons = false, Color? highlightColor = null)
        {
            stringBuilder.Clear();

            // Matches are computed only when a highlight colour is given. Otherwise every icon
            // counts as unmatched.
            int matches = highlightColor.HasValue ? GetComboMatches() : 0;

            // Loops one step past the setup so the last iteration renders the finisher.
            for (int comboActionIndex = 0; comboActionIndex < ComboSetup.Length + 1; comboActionIndex++)
            {
                bool finisher = comboActionIndex > ComboSetup.Length - 1;

                ComboAction comboAction = finisher ? ComboFinisher : ComboSetup[comboActionIndex];

                string actionText = comboAction.SubAction != ComboAction.SubActionType.None ? $"{comboAction.SubAction}" : $"{comboAction.BaseAction}";

                // A weapon style label replaces the action name, so an unarmed Attack shows as
                // "Punch".
                string weaponStyleText = comboAction.WeaponStyle switch
                {
                    ComboAction.WeaponStyleType.Staff => "Cast",
                    ComboAction.WeaponStyleType.Unarmed => "Punch",
                    _ => string.Empty,
                };

                string nodeText = !string.IsNullOrEmpty(weaponStyleText) ? weaponStyleText : actionText;

                if (useIcons)
                {
                    // Icons at or after the match count are drawn active. The transition icon is
                    // bright only right before the next action to perform.
                    string iconColorText = $"<color=#{ColorUtility.ToHtmlStringRGB(GetPaletteColor(comboAction.BaseAction, comboActionIndex >= matches))}>";

                    string transitionIconText = $"<color=#{ColorUtility.ToHtmlStringRGB(GetPaletteColor(ComboAction.BaseActionType.None, comboActionIndex == matches))}>" +
                        $"<sprite name=\"ComboIcon_Transition\" tint=1>";

                    stringBuilder.Append($"{transitionIconText}{iconColorText}<sprite name=\"ComboIcon_{nodeText}\" tint=1>");
                }
                else
                {
                    // Every arrow except the one after the finisher closes the colour tag opened
                    // for its item.
                    string transitionIconText = !finisher ? $" <voffset=.2em>→</voffset></color> " : string.Empty;
                    string whiteColor = "<color=white>";
                    string highlightedItemText = highlightColor.HasValue ? $"<color=#{ColorUtility.ToHtmlStringRGB(highlightColor.Value)}>" : whiteColor;
                    string itemText = highlightColor.HasValue && comboActionIndex < matches ? highlightedItemText : whiteColor;

                    stringBuilder.Append($"{itemText}{nodeText}{transitionIconText}");
                }
            }

            return stringBuilder.ToString();
        }

        public int GetComboMatches()
        {
            List<ComboAction> actionsPerformed = PlayerCombos.ComboActions;

            // The scan starts early enough to cover a full setup plus finisher at the end of the
            // history.
            int comboStartIndex = actionsPerformed.Count - ComboSetup.Length - 1;

            if (comboStartIndex < 0)
            {
                comboStartIndex = 0;
            }

            int comboSetupStartIndex = -1;
            int previousComboStartIndex = -1;
            int actionsMatched = 0;
            int matchStringLength = 0;

            for (int actionsPerformedIndex = comboStartIndex; actionsPerformedIndex < actionsPerformed.Count; actionsPerformedIndex++)
            {
                ComboAction actionPerformed = actionsPerformed[actionsPerformedIndex];
                // Compares against the next expected setup step, or against the finisher once the
                // setup is used up.
                ComboAction matchAction = actionsMatched < ComboSetup.Length ? ComboSetup[actionsMatched] : ComboFinisher;

                bool setupMatch = PerformedActionMatchesSetup(actionPerformed, matchAction);
                bool startMatch = PerformedActionMatchesSetup(actionPerformed, ComboSetup.Length != 0 ? ComboSetup[0] : ComboFinisher);

                // Extends the current run only while a start index is recorded.
                if (setupMatch && comboSetupStartIndex > -1 && actionsPerformedIndex >= comboSetupStartIndex)
                {
                    matchStringLength++;
                }
                else
                {
                    // On a break in the run, the scan jumps back to the recorded start once per
                    // start, so later starting points are retried. The loop increment then moves
                    // past that start.
                    if (comboSetupStartIndex > -1 && comboSetupStartIndex != previousComboStartIndex)
                    {
                        actionsPerformedIndex = comboSetupStartIndex;
                        previousComboStartIndex = comboSetupStartIndex;
                    }

                    comboSetupStartIndex = -1;
                    actionsMatched = 0;
                    matchStringLength = 0;
                }

                // For a setup of Attack, Kick and a history of Attack, Kick, index 0 starts a run
                // of 1 and index 1 extends it to 2, so two nodes are highlighted.
                if (comboSetupStartIndex < 0 && startMatch)
                {
                    comboSetupStartIndex = actionsPerformedIndex;
                    matchStringLength = 1;
                }

                actionsMatched++;
            }

            // Returns the length of the run reaching the end of the scan.
            return matchStringLength;
        }

        private static bool PerformedActionMatchesSetup(ComboAction performedAction, ComboAction setupAction)
        {
            // The base action must match exactly. The argument order matters because only the
            // setup side's None values act as wildcards.
            bool baseActionMatches = setupAction.BaseAction == performedAction.BaseAction;
            bool subActionMatches = setupAction.SubAction == ComboAction.SubActionType.None || setupAction.SubAction == performedAction.SubAction;
            bool weaponStyleMatches = setupAction.WeaponStyle == ComboAction.WeaponStyleType.None || setupAction.WeaponStyle == performedAction.WeaponStyle;

            return baseActionMatches && subActionMatches && weaponStyleMatches;
        }
    }
}
