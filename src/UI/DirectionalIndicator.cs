/*
 * Turns a screen indicator to point toward a world position relative to the player camera's
 * facing, and when DisableTime is set it fades and shrinks over that many unscaled seconds, then
 * deactivates itself and clears Source.
 */
using UnityEngine;

namespace UI
{
    public class DirectionalIndicator : MonoBehaviour
    {
        public Transform Pivot;
        public Transform IconTransform;
        public Transform ScaleRoot;
        public CanvasGroup CanvasGroup;

        public object Source { get; set; }
        public Vector3 SourcePosition { get; set; }

        private float disableTimer;
        public float DisableTime = -1f;

        /// <summary>
        /// The default of -1 means no timed fade, and any value above -1 enables one.
        /// </summary>
        private bool TimedDisable => DisableTime > -1f;

        private void Awake()
        {
            // With no fade and no icon, Update is turned off, so direction changes only when a
            // caller invokes UpdateDirection.
            this.enabled = TimedDisable || IconTransform;
        }

        private void OnEnable()
        {
            this.disableTimer = 0f;

            if (this.CanvasGroup)
            {
                CanvasGroup.alpha = 1f;
            }
        }

        public void UpdateDirection(Vector3 origin)
        {
            var playerCam = PlayerLogic.Player.PlayerCam.transform;
            origin.y = playerCam.position.y;
            // The target is flattened to camera height and taken into camera space. Its x and z
            // become a 2D direction for the pivot's right axis, so a target straight ahead, at
            // (0,1), points the indicator up.
            var relativeVector = playerCam.InverseTransformPoint(origin);
            
            relativeVector.y = 0;
            relativeVector.Normalize();
         
            var rot = new Vector2(relativeVector.x, relativeVector.z);

            Pivot.right = rot;
        }

        private void Update()
        {
            if (GameSession.GamePaused)
                return;

            if (this.IconTransform)
            {
                // Holds the icon upright however the pivot rotates.
                IconTransform.rotation = Quaternion.identity;
            }

            // A zero SourcePosition is treated as unset and leaves the direction unchanged.
            if (this.SourcePosition != Vector3.zero)
            {
                UpdateDirection(SourcePosition);
            }

            if (!TimedDisable)
                return;

            this.disableTimer += Time.unscaledDeltaTime;
            // Progress is elapsed unscaled time over DisableTime, shaped by
            // LerpFunctions.SmoothStep, and drives both the fade and the scale from 2 down to 0.5.
            var t = disableTimer / this.DisableTime;
            t = LerpFunctions.SmoothStep(t);

            if (CanvasGroup)
            {
                CanvasGroup.alpha = Mathf.Lerp(1f, 0f, t);
            }

            if (this.ScaleRoot)
            {
                var smallScale = Vector3.one * 2.0f;
                var bigScale = Vector3.one * 0.5f;
                ScaleRoot.localScale = Vector3.Lerp(smallScale, bigScale, t);
            }

            if (disableTimer > DisableTime)
            {
                this.Source = null;
                this.gameObject.SetActive(false);
            }
        }
    }
}
