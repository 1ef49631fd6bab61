/*
 * Holds inspector-assigned RectTransform references for an arrow pivot and its graphic; Awake does
 * no setup.
 */
using UnityEngine;

namespace UI
{
    public class Crosshair : MonoBehaviour
    {
        [SerializeField]
        private RectTransform arrowPivot;

        [SerializeField]
        private RectTransform arrowGraphic;

        private void Awake()
        {
        }
    }
}
