// Stand-in for the Unity engine: the event data handed to UI handlers (base, pointer, axis) as plain holders.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class AbstractEventData
    {
        protected bool m_Used;

        public virtual bool used => m_Used;
        public virtual void Reset() => m_Used = false;
        public virtual void Use() => m_Used = true;
    }

    public class BaseEventData : AbstractEventData
    {
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }

        public GameObject selectedObject
        {
            get => m_EventSystem ? m_EventSystem.currentSelectedGameObject : null;
            set
            {
                if (m_EventSystem)
                {
                    m_EventSystem.SetSelectedGameObject(value, this);
                }
            }
        }
    }

    public enum MoveDirection
    {
        Left,
        Up,
        Right,
        Down,
        None
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public MoveDirection moveDir { get; set; } = MoveDirection.None;
    }

    /// <summary>
    /// Holds only gameObject; Unity's RaycastResult also has distance, module and hit positions.
    /// </summary>
    public struct RaycastResult
    {
        public GameObject gameObject;
    }

    /// <summary>
    /// Carries only delta, scrollDelta and button; Unity's PointerEventData also has position,
    /// pointerPress and pointerCurrentRaycast.
    /// </summary>
    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }
        public Vector2 delta { get; set; }
        public Vector2 scrollDelta { get; set; }
        public InputButton button { get; set; } = InputButton.Left;
    }
}
