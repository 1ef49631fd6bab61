using UI;
using UnityEngine;

namespace StatusLogic
{
    public class StatusTriggerSlow : StatusTrigger<StatusReceiverSlow>
    {
        public float SlowFactor = 0.5f;
        public bool SlowActions; // slows action animations as well

        public bool PlayerOnly;
        
        /// <summary>
        /// Applied every frame. The factor only ever goes down while sources stay, so the smallest
        /// factor among overlapping sources wins. For example, sources of 0.7 and 0.5 give 0.5.
        /// </summary>
        public override void ApplyStatus(StatusReceiverSlow statusReceiverSlow)
        {
            if (PlayerOnly && !statusReceiverSlow.IsPlayer)
            {
                return;
            }

            // in case multiple slow sources are active, use the one causing the greatest slow
            if (SlowFactor < statusReceiverSlow.SlowFactor)
            {
                statusReceiverSlow.SlowFactor = SlowFactor;
            }

            if (SlowActions)
            {
                statusReceiverSlow.SlowActions = true;
            }

            if (statusReceiverSlow.IsPlayer)
            {
                DirectionalIndicatorUI.AddSlowIndicator(gameObject, transform.position);
            }
        }
    }
}
