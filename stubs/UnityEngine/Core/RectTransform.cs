// Stand-in for the Unity engine: RectTransform, a Transform holding the UI rectangle values (anchoredPosition follows localPosition).
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        private Vector2 sizeDeltaValue = new Vector2(100f, 100f);
        private Vector2 anchorMinValue = new Vector2(0.5f, 0.5f);
        private Vector2 anchorMaxValue = new Vector2(0.5f, 0.5f);
        private Vector2 pivotValue = new Vector2(0.5f, 0.5f);

        private RectTransform()
        {
        }

        internal override void CopyFrom(Transform other)
        {
            base.CopyFrom(other);
            if (other is RectTransform r)
            {
                sizeDeltaValue = r.sizeDeltaValue;
                anchorMinValue = r.anchorMinValue;
                anchorMaxValue = r.anchorMaxValue;
                pivotValue = r.pivotValue;
            }
        }

        /// <summary>
        /// In this stub anchoredPosition is just the x and y of localPosition; in Unity it is
        /// measured from the anchor reference point, so the two can differ.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 sizeDelta
        {
            get => sizeDeltaValue;
            set => sizeDeltaValue = value;
        }

        public Rect rect => new Rect(-pivotValue.x * sizeDeltaValue.x, -pivotValue.y * sizeDeltaValue.y, sizeDeltaValue.x, sizeDeltaValue.y);
    }
}
