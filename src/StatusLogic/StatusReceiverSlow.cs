/*
 * Holds the slow that slow triggers write, starting and resetting at factor 1 with actions
 * unslowed, and shows the area slow indicator only for the player.
 */
using UI;
using UnityEngine;

namespace StatusLogic
{
    public class StatusReceiverSlow : StatusReceiver
    {
        public float SlowFactor { get; set; }
        public bool SlowActions { get; set; }
        /// <summary>
        /// Example: SlowFactor 0.5 with SlowActions false gives 1; with SlowActions true it gives
        /// 0.5.
        /// </summary>
        public float SlowActionFactor => SlowActions ? SlowFactor : 1;

        public bool IsPlayer;

        private void Awake()
        {
            SetDefaults();
        }

        protected override void OnAddReceiver(GameObject requester)
        {
            if (IsPlayer)
                AreaEffectIndicatorUI.ShowSlowIndicator(true);
        }

        protected override void OnRemoveReceiver(GameObject requester)
        {
            DirectionalIndicatorUI.RemoveSlowIndicator(requester);
            
            // Requesters has already lost the requester here, so a count of 0 means the last
            // trigger just left; while others remain, the values stay as those triggers keep
            // writing them each Update.
            if (Requesters.Count < 1)
            {
                SetDefaults(); // reset if there are no more active sources
                if (IsPlayer)
                    AreaEffectIndicatorUI.ShowSlowIndicator(false);
            }
        }
        
        private void SetDefaults()
        {
            SlowFactor = 1;
            SlowActions = false;
        }
    }
}
