/*
 * Shows the area poison indicator whenever a trigger adds itself; on removal drops that trigger's
 * directional indicator and hides the area indicator once no requesters remain.
 */
using UI;
using UnityEngine;

namespace StatusLogic
{
    public class StatusReceiverPoison : StatusReceiver
    {
        protected override void OnAddReceiver(GameObject requester)
        {
            AreaEffectIndicatorUI.ShowPoisonIndicator(true);
        }

        protected override void OnRemoveReceiver(GameObject requester)
        {
            DirectionalIndicatorUI.RemovePoisonIndicator(requester);
            if (Requesters.Count < 1)
                AreaEffectIndicatorUI.ShowPoisonIndicator(false);
        }
    }
}
