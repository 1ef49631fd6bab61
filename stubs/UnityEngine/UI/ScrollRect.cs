// Stand-in for the Unity engine: ScrollRect, holding its content, viewport and normalized scroll position; content does not move here.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private Scrollbar m_HorizontalScrollbar;
        [SerializeField] private Scrollbar m_VerticalScrollbar;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public Vector2 velocity { get; set; }

        /// <summary>0..1 on each axis: (0, 0) is bottom left, (0, 1) the top.</summary>
        public Vector2 normalizedPosition
        {
            get => m_NormalizedPosition;
            set
            {
                if (m_NormalizedPosition == value)
                {
                    return;
                }
                // Only stored and sent to the scrollbars and listeners at once; Unity moves the
                // content instead and raises onValueChanged in its late update.
                m_NormalizedPosition = value;
                if (m_HorizontalScrollbar != null)
                {
                    m_HorizontalScrollbar.SetValueWithoutNotify(value.x);
                }
                if (m_VerticalScrollbar != null)
                {
                    m_VerticalScrollbar.SetValueWithoutNotify(value.y);
                }
                m_OnValueChanged.Invoke(value);
            }
        }

        public virtual void Rebuild(CanvasUpdate executing) { }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => velocity = Vector2.zero;
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public virtual void OnScroll(PointerEventData data) { }
    }
}
