/*
 * Shows a kill counter as current over maximum, caching the last pair so the text is rewritten
 * only when a value changes. The root object can be shown or hidden separately.
 */
using TMPro;
using UnityEngine;

namespace UI
{
    public class KillCountUI : ProtectedSingletonBehavior<KillCountUI>
    {
        [SerializeField] private TextMeshProUGUI killCountText;
        [SerializeField] private GameObject rootObject;

        int lastCurrentKills;
        int lastMaxKills;

        public static void Activate(bool activate)
        {
            if (Instance)
            {
                Instance.rootObject.SetActive(activate);
            }
        }

        public static void UpdateText(int currentKills, int maxKills)
        {
            if (Instance)
            {
                Instance.DoUpdateText(currentKills, maxKills);
            }
        }

        void DoUpdateText(int currentKills, int maxKills)
        {
            // Both caches start at 0, so a first call with 0 and 0 leaves the text as it was.
            if (currentKills != lastCurrentKills || maxKills != lastMaxKills)
            {
                killCountText.text = $"{currentKills} / {maxKills}";
            }

            lastCurrentKills = currentKills;
            lastMaxKills = maxKills;
        }
    }
}
