/*
 * Tracks whether this UI element is selected and whether a pointer is held on it, using the
 * EventSystem select, deselect, pointer-down and pointer-up callbacks, and raises inspector-set
 * events on select and deselect.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
	public class MortalSelectable : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerDownHandler, IPointerUpHandler
	{
		[HideInInspector] public UnityEngine.UI.Selectable MySelectable;

		public UnityEngine.Events.UnityEvent OnSelectEvent;
		public UnityEngine.Events.UnityEvent OnDeselectEvent;

		public void Awake()
		{
			// Public so that SelectableGroup.PopulateGroup can call it directly, because Unity
			// does not run Awake on inactive objects and SetActiveGroup needs this reference.
			MySelectable = GetComponent<UnityEngine.UI.Selectable>();
		}

		public bool IsSelected { get; private set; }
		public bool IsPointerDown { get; private set; }

		public void OnSelect(BaseEventData eventData)
		{
			IsSelected = true;
			OnSelectEvent?.Invoke();
		}
		
		public void OnDeselect(BaseEventData eventData)
		{
			IsSelected = false;
			OnDeselectEvent?.Invoke();
		}

		public void OnPointerDown(PointerEventData eventData)
		{
			IsPointerDown = true;
		}
		
		public void OnPointerUp(PointerEventData eventData)
		{
			IsPointerDown = false;
		}
	}
}
