/*
 * Holds the icon, title and description fields of a perk preview tooltip.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PerkPreviewTooltip : MonoBehaviour
{
    public Image PerkPreviewIcon;
    public TextMeshProUGUI PerkTitleText;
    public TextMeshProUGUI PerkDescriptionText;
}
