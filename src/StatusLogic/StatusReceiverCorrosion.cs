using UnityEngine;

namespace StatusLogic
{
    public class StatusReceiverCorrosion : StatusReceiver
    {
        protected override void OnAddReceiver(GameObject requester)
        {
        }

        /// <summary>
        /// Drops the corrosion marker for the trigger that stopped affecting this receiver.
        /// </summary>
        protected override void OnRemoveReceiver(GameObject requester)
        {
            UI.DirectionalIndicatorUI.RemoveCorrosionIndicator(requester);
        }
    }
}
