/*
 * Shows a level or unlockable tooltip from the linked progress block while the pointer is over
 * this element, chosen by the serialized show type. It hides the tooltip when the pointer leaves.
 */
using System;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;

public class ProgressUIHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField] private ProgressBlock myProgressBlock = null;
    
    [SerializeField] private ShowType myShowType = ShowType.None;
    private enum ShowType
    {
        None,
        Level,
        Unlockable,
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        switch (myShowType)
        {
            case ShowType.Level:
                myProgressBlock.ShowLevelTooltip();
                break;
            
            case ShowType.Unlockable:
                myProgressBlock.ShowUnlockableTooltip();
                break;
            
            // None shows nothing, though exit still hides the tooltip. A value outside the enum
            // throws.
            case ShowType.None:
                break;
            
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        myProgressBlock.HideTooltip();
    }
}
