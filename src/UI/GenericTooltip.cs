/*
 * On selection, shows its fixed text in the shared tooltip panel; empty text hides the panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
    public class GenericTooltip : MonoBehaviour, ISelectHandler
    {
        public string TooltipText;

        public void OnSelect(BaseEventData eventData)
        {
            TooltipUI.SetTooltip(TooltipText);
        }
    }
}
