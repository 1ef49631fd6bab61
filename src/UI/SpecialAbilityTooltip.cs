/*
 * Shows the assigned special ability's description in the shared tooltip panel; StatsUI assigns
 * that data in its ProcessStart.
 */
using SpecialAbilities;
using UnityEngine;

namespace UI
{
    public class SpecialAbilityTooltip : MonoBehaviour
    {
        public SpecialAbilityData SpecialAbilityData;

        public void ShowTooltip()
        {
            TooltipUI.SetTooltip(SpecialAbilityData.GetDescription());
        }
    }
}
