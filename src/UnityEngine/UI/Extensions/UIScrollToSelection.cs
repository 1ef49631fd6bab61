/*
 * A ScrollRect that follows UI navigation. Each frame it reads the EventSystem's current
 * selection, and when a new child of the content panel, or a grandchild, is selected it computes a
 * normalized vertical scroll target. The target is applied at once, or eased toward in unscaled
 * time when AnimateScrolling is set. The drag overrides are empty, so the view cannot be dragged.
 * ScrollToTop and ScrollToBottom only set the target, which takes effect on the next eased frame
 * or the next handled selection.
 */
using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.UI.Extensions
{
    [AddComponentMenu("UI/Extensions/UIScrollToSelection")]
    public class UIScrollToSelection : ScrollRect
    {
        public bool AnimateScrolling = false;
        public bool MouseDownCheck = false;

        private RectTransform contentPanel;
        private RectTransform selectedRectTransform;
        private GameObject lastSelected;
        private List<Transform> activeContentChildren = new List<Transform>();

        private Vector2 targetNormalizedPos;

        protected override void Start()
        {
            base.Start();
            contentPanel = this.GetComponent<ScrollRect>().content;
            if (content == null)
            {
                content = contentPanel;
            }
            ScrollToTop();
        }

        private void Update()
        {
            if (EventSystem.current == null)
            {
                return;
            }

            if (AnimateScrolling)
            {
                // Closes a fraction of the gap equal to five times the frame time, about 0.083 at
                // 60 frames per second. Because it uses unscaled time, it keeps moving while
                // Time.timeScale is zero.
                normalizedPosition = Vector2.Lerp(normalizedPosition, targetNormalizedPos, Time.unscaledDeltaTime * 5f);
            }

            var selected = EventSystem.current.currentSelectedGameObject;
            if (selected == null)
            {
                return;
            }

            // A selectable nested one level below a content child is treated as that child, so
            // rows that wrap their button still scroll.
            if (selected.transform.parent != null && selected.transform.parent.parent != null)
            {
                if (selected.transform.parent.parent == contentPanel.transform)
                {
                    selected = selected.transform.parent.gameObject;
                }
            }
            if (selected.transform.parent != contentPanel.transform)
            {
                return;
            }

            // The target is recomputed only when the selection changes, so the position is not
            // reapplied every frame while the same item stays selected.
            if (selected == lastSelected)
            {
                return;
            }

            selectedRectTransform = selected.transform as RectTransform;
            if (!selectedRectTransform)
            {
                return;
            }

            // Only active children count, so the first and last visible rows snap to the exact
            // ends of the scroll range.
            activeContentChildren.Clear();
            for (var i = 0; i < contentPanel.childCount; i++)
            {
                var child = contentPanel.transform.GetChild(i);
                if (child.gameObject.activeInHierarchy)
                {
                    activeContentChildren.Add(child);
                }
            }
            if (activeContentChildren.Count == 0)
            {
                return;
            }

            if (selected == activeContentChildren[0].gameObject)
            {
                ScrollToTop();
            }
            else if (selected == activeContentChildren[^1].gameObject)
            {
                ScrollToBottom();
            }
            else
            {
                // Middle rows target their centre. For example, an anchored y of -300 and a height
                // of 100 in a panel 1000 high give a distance of 350, so the normalized y is 0.65.
                var distanceFromTop = Mathf.Abs(selectedRectTransform.anchoredPosition.y) + selectedRectTransform.rect.height * 0.5f;
                targetNormalizedPos = new Vector2(0f, 1f - distanceFromTop / contentPanel.rect.height);
            }

            if (!AnimateScrolling)
            {
                // With MouseDownCheck set, a frame with a left click does not jump the view.
                // lastSelected is still updated, so that selection is not handled again.
                if (!MouseDownCheck || !Input.GetMouseButtonDown(0))
                {
                    normalizedPosition = targetNormalizedPos;
                }
            }

            lastSelected = selected;
        }

        public void ScrollToTop()
        {
            if (content)
            {
                targetNormalizedPos = Vector2.up;
            }
        }
        public void ScrollToBottom()
        {
            if (content)
            {
                targetNormalizedPos = Vector2.zero;
            }
        }

        /// <summary>
        /// These empty handlers stop the base ScrollRect from dragging the content.
        /// </summary>
        public override void OnBeginDrag(PointerEventData eventData)
        {

        }

        public override void OnDrag(PointerEventData eventData)
        {

        }

        public override void OnEndDrag(PointerEventData eventData)
        {

        }
    }
}
