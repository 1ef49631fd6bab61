using UI;
using UnityEngine;

namespace StatusLogic
{
    /// <summary>
    /// so far only used for acid on the ground from a rancorous GAS charge enemy type
    /// </summary>
    public class StatusTriggerCorrosion : StatusTrigger<StatusReceiverCorrosion>
    {
        [SerializeField] 
        private float tickTime = 0.25f; // tick time in seconds

        private float currentTime;

        /// <summary>
        /// The marker is refreshed every frame, but damage only comes once the accumulated time
        /// reaches tickTime. At 60 fps and 0.25 s, that is about every 15 frames.
        /// </summary>
        public override void ApplyStatus(StatusReceiverCorrosion statusReceiverCorrosion)
        {
            // The timer is shared by all receivers in this trigger, so several receivers add
            // several frame times per frame.
            DirectionalIndicatorUI.AddCorrosionIndicator(gameObject, transform.position);

            currentTime += Time.deltaTime;

            if (currentTime < tickTime)
            {
                return;
            }

            PlayerLogic.Player.DamageAllEquipment(0.4f, 4f);

            currentTime = 0;
        }

        /// <summary>
        /// Leaving resets the timer, so re-entering waits a full tick before damage.
        /// </summary>
        protected override void DoOnTriggerExit(Collider other)
        {
            currentTime = 0;
        }
    }
}
