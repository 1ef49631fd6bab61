/*
 * Shows the area corrosion indicator whenever a trigger adds itself; on removal drops that
 * trigger's directional indicator and hides the area indicator once no requesters remain.
 */
using UnityEngine;

namespace StatusLogic
{
    public class StatusReceiverCorrosion : StatusReceiver
    {
        protected override void OnAddReceiver(GameObject requester)
        {
            UI.AreaEffectIndicatorUI.ShowCorrosiveIndicator(true);
        }

        protected override void OnRemoveReceiver(GameObject requester)
        {
            UI.DirectionalIndicatorUI.RemoveCorrosionIndicator(requester);
            if (Requesters.Count < 1)
                UI.AreaEffectIndicatorUI.ShowCorrosiveIndicator(false);
        }
    }
}
