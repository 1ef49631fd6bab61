/*
 * Holds the widgets of one row of the stats screen, which StatsUI fills and attaches an item or
 * tooltip text to. When the row is selected, fixed tooltip text wins if present; otherwise the
 * item context panel opens for the attached equipment or weapon. Deselecting or disabling the row
 * closes that panel again.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class StatTab : MonoBehaviour
    {
        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI ValueText;
        public TextMeshProUGUI LevelText;
        public Transform LevelParent;
        public Image TitleIcon;
        public Image IconBorder;
        public Image EquipHighlight;
        public Image SelectHighlight;
        public ProgressBar DurabilityProgressBar;
        public ContextDisplay ContextDisplay;

        /// <summary>
        /// StatsUI sets this on the stat rows; when non-empty it takes priority over any attached
        /// item on selection.
        /// </summary>
        [TextArea]
        public string TooltipDescription;

        /// <summary>
        /// Set on armour rows and weapon rows respectively; SetNoStats clears both, so an empty
        /// slot opens no context panel.
        /// </summary>
        public Equipment MyEquipment { get; set; }
        public WeaponPickUp MyWeaponPickUp { get; set; }

        private void OnDisable()
        {
            SetSelectHighlight(false);
            // StatsUI turns the level badge back on only for items whose level is above zero.
            LevelParent.gameObject.SetActive(false);
            if (ContextDisplay)
            {
                ContextDisplay.CloseAll();
                ContextDisplay.gameObject.SetActive(false);
            }
        }

        public void SetSelectHighlight(bool show)
        {
            SelectHighlight.gameObject.SetActive(show);

            if (show == false)
            {
                if (ContextDisplay)
                {
                    ContextDisplay.CloseAll();
                    ContextDisplay.gameObject.SetActive(false);
                }

                return;
            }
            
            if (string.IsNullOrEmpty(TooltipDescription) == false)
            {
                TooltipUI.SetTooltip(TooltipDescription);
                return;
            }
            
            if (MyEquipment)
            {
                ContextDisplay.ShowEquipment(MyEquipment);
                ContextDisplay.gameObject.SetActive(true);
            }

            if (MyWeaponPickUp)
            {
                ContextDisplay.ShowWeapon(MyWeaponPickUp);
                ContextDisplay.gameObject.SetActive(true);
            }

            // Reached only without tooltip text, so the text panel is cleared while any item
            // context panel stays shown.
            TooltipUI.SetTooltip(null);
        }
    }
}
