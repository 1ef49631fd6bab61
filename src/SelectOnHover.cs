/*
 * Makes this object the event system's selection when the pointer enters it. If DeselectOnExit is
 * set, it clears the selection on exit.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class SelectOnHover : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    // Vars.
    public bool DeselectOnExit = false;


    // Functions.
    public void OnPointerEnter(PointerEventData eventData)
    {
        EventSystem.current.SetSelectedGameObject(gameObject);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Exit checks that an event system still exists before clearing.
        if (DeselectOnExit && EventSystem.current)
        {
            EventSystem.current.SetSelectedGameObject(null);
        }
    }
}
