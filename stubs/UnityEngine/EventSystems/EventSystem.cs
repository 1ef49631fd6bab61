// Stand-in for the Unity engine: EventSystem, which keeps the selected UI object and sends OnSelect/OnDeselect to its handlers.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Unity's EventSystem also drives input modules and offers RaycastAll and
    /// IsPointerOverGameObject; this stub does neither.
    /// </summary>
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> systems = new List<EventSystem>();

        /// <summary>
        /// Unity exposes these three as firstSelectedGameObject, sendNavigationEvents and
        /// pixelDragThreshold; this stub has no property for any of them, and only m_FirstSelected
        /// is read here.
        /// </summary>
        [SerializeField] private GameObject m_FirstSelected;
        [SerializeField] private bool m_sendNavigationEvents = true;
        [SerializeField] private int m_DragThreshold = 10;

        private GameObject m_CurrentSelected;
        private bool m_SelectionGuard;
        private bool m_FirstSelectionDone;

        /// <summary>The most recently enabled EventSystem that still lives.</summary>
        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => s == null);
                return systems.Count > 0 ? systems[0] : null;
            }
            set
            {
                systems.Remove(value);
                if (value != null)
                {
                    systems.Insert(0, value);
                }
            }
        }

        static EventSystem()
        {
            Engine.ResetHooks += ResetStatics;
        }

        /// <summary>Stand-in only: forgets every EventSystem (called when the engine resets).</summary>
        internal static void ResetStatics() => systems.Clear();

        public GameObject currentSelectedGameObject => m_CurrentSelected;

        public bool alreadySelecting => m_SelectionGuard;

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            if (selected == m_CurrentSelected)
            {
                return;
            }
            m_SelectionGuard = true;
            pointer ??= new BaseEventData(this);
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
            m_CurrentSelected = selected;
            ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            m_SelectionGuard = false;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!systems.Contains(this))
            {
                systems.Add(this);
            }
        }

        protected override void OnDisable()
        {
            systems.Remove(this);
            base.OnDisable();
        }

        // As the input module does when it activates: the first selected object is selected on the first frame.
        protected virtual void Update()
        {
            if (current != this || m_FirstSelectionDone)
            {
                return;
            }
            m_FirstSelectionDone = true;
            if (m_CurrentSelected == null && m_FirstSelected != null)
            {
                SetSelectedGameObject(m_FirstSelected);
            }
        }
    }
}
