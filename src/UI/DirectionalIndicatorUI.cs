/*
 * Shows directional warning indicators for eight kinds of threat, each kind with its own prefab,
 * parent transform and pooled list. Static Add and Remove methods forward to the singleton
 * instance and do nothing when it is missing. AddIndicator updates an indicator already bound to
 * the same source, or else takes one from GetProximityIndicator. That method reactivates an
 * inactive pooled instance or instantiates a new one, up to three per kind. Removing unbinds and
 * deactivates a matching indicator so it returns to the pool.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UI
{
    public class DirectionalIndicatorUI : ProtectedSingletonBehavior<DirectionalIndicatorUI>
    {
        [SerializeField]
        private DirectionalIndicator blindSpotIndicatorPrefab;

        [SerializeField]
        private DirectionalIndicator damageIndicatorPrefab;

        [SerializeField]
        private DirectionalIndicator attackIndicatorPrefab;

        [SerializeField]
        private DirectionalIndicator chargeIndicatorPrefab;

        [SerializeField]
        private DirectionalIndicator poisonIndicatorPrefab;

        [SerializeField]
        private DirectionalIndicator corrosionIndicatorPrefab;

        [SerializeField]
        private DirectionalIndicator slowIndicatorPrefab;
        
        [SerializeField]
        private DirectionalIndicator scareIndicatorPrefab;
        
        [SerializeField]
        private Transform blindSpotIndicatorParent;
        
        [SerializeField]
        private Transform damageIndicatorParent;
        
        [SerializeField]
        private Transform attackIndicatorParent;
        
        [SerializeField]
        private Transform chargeIndicatorParent;

        [SerializeField]
        private Transform corrosionIndicatorParent;
        
        [SerializeField]
        private Transform poisonIndicatorParent;
        
        [SerializeField]
        private Transform slowIndicatorParent;
        
        [SerializeField]
        private Transform scareIndicatorParent;
        
        /// <summary>
        /// This is the pool size per kind: once a list holds three instances and all are active in
        /// the hierarchy, further adds of that kind are dropped.
        /// </summary>
        private const int IndicatorLimit = 3;

        /// <summary>
        /// Instances are never removed from these lists, only deactivated and later reactivated for
        /// reuse.
        /// </summary>
        private List<DirectionalIndicator> attackIndicators = new List<DirectionalIndicator>();

        private List<DirectionalIndicator> poisonIndicators = new List<DirectionalIndicator>();

        private List<DirectionalIndicator> corrosionIndicators = new List<DirectionalIndicator>();

        private List<DirectionalIndicator> slowIndicators = new List<DirectionalIndicator>();

        private List<DirectionalIndicator> blindSpotIndicators = new List<DirectionalIndicator>();

        private List<DirectionalIndicator> damageIndicators = new List<DirectionalIndicator>();

        private List<DirectionalIndicator> chargeIndicators = new List<DirectionalIndicator>();

        private List<DirectionalIndicator> scareIndicators = new List<DirectionalIndicator>();

        public static void AddPoisonIndicator(object source, Vector3 position)
        {
            if ((bool) Instance)
            {
                Instance.DoAddPoisonIndicator(source, position);
            }
        }

        private void DoAddPoisonIndicator(object source, Vector3 position)
        {
            AddIndicator(poisonIndicators, poisonIndicatorPrefab, source, position);
        }

        public static void AddSlowIndicator(object source, Vector3 position)
        {
            if ((bool) Instance)
            {
                Instance.DoAddSlowIndicator(source, position);
            }
        }
        
        private void DoAddSlowIndicator(object source, Vector3 position)
        {
            AddIndicator(slowIndicators, slowIndicatorPrefab, source, position);
        }

        public static void AddScareIndicator(object source, Vector3 position)
        {
            if ((bool)Instance)
            {
                Instance.DoAddScareIndicator(source, position);
            }
        }
        
        private void DoAddScareIndicator(object source, Vector3 position)
        {
            AddIndicator(scareIndicators, scareIndicatorPrefab, source, position);
        }

        public static void AddCorrosionIndicator(object source, Vector3 position)
        {
            if ((bool) Instance)
            {
                Instance.DoAddCorrosionIndicator(source, position);
            }
        }
        
        private void DoAddCorrosionIndicator(object source, Vector3 position)
        {
            AddIndicator(corrosionIndicators, corrosionIndicatorPrefab, source, position);
        }

        public static void AddBlindSpotIndicator(object source, Vector3 position)
        {
            // The warning shows only when the preference key exists and is not the string "false",
            // so a player who never set it sees no blind-spot indicators.
            if (!PlayerPrefs.HasKey("Show Enemy Warning") || PlayerPrefs.GetString("Show Enemy Warning") == "false") return;


            if ((bool)Instance)
            {
                Instance.DoAddBlindSpotIndicator(source, position);
            }
        }
        
        private void DoAddBlindSpotIndicator(object source, Vector3 position)
        {
            AddIndicator(blindSpotIndicators, blindSpotIndicatorPrefab, source, position);
        }

        public static void AddDamageIndicator(object source, Vector3 position)
        {
            if ((bool) Instance)
            {
                Instance.DoAddDamageIndicator(source, position);
            }
        }
        
        private void DoAddDamageIndicator(object source, Vector3 position)
        {
            AddIndicator(damageIndicators, damageIndicatorPrefab, source, position);
        }

        public static void AddAttackIndicator(object source, Vector3 position)
        {
            // Attack and charge indicators share the "Show Charge Warning" preference with the
            // same rule: a missing key or "false" suppresses them.
            if (!PlayerPrefs.HasKey("Show Charge Warning") || PlayerPrefs.GetString("Show Charge Warning") == "false") return;
            
            if ((bool) Instance)
            {
                Instance.DoAddAttackIndicator(source, position);
            }
        }
        
        private void DoAddAttackIndicator(object source, Vector3 position)
        {
            AddIndicator(attackIndicators, attackIndicatorPrefab, source, position);
        }

        public static void AddChargeIndicator(object source, Vector3 position)
        {
            if (!PlayerPrefs.HasKey("Show Charge Warning") || PlayerPrefs.GetString("Show Charge Warning") == "false") return;
            
            if ((bool) Instance)
            {
                Instance.DoAddChargeIndicator(source, position);
            }
        }
        
        private void DoAddChargeIndicator(object source, Vector3 position)
        {
            AddIndicator(chargeIndicators, chargeIndicatorPrefab, source, position);
        }
        
        /// <summary>
        /// Only the first indicator already bound to a non-null source is refreshed, so repeated
        /// calls from one source move a single arrow instead of taking more slots.
        /// </summary>
        private void AddIndicator(List<DirectionalIndicator> indicators, DirectionalIndicator prefab, object source,
            Vector3 position)
        {
            if (source != null)
                foreach (var indicator in indicators.Where(indicator => indicator.Source == source))
                {
                    indicator.UpdateDirection(position);
                    return;
                }

            var freeIndicator = GetProximityIndicator(indicators, prefab);
            // There is no inactive instance and the pool is already full, so the request is
            // dropped.
            if (freeIndicator == null) return;

            if (source != null)
            {
                // Binding the source lets later adds and removals find this instance.
                // SourcePosition is set to Vector3.zero, clearing any position left from an
                // earlier null-source use.
                freeIndicator.Source = source;
                freeIndicator.SourcePosition = default;
                freeIndicator.UpdateDirection(position);
            }
            else
            {
                // A null source is never matched by the lookup above, so each null-source call
                // takes its own slot and only records the position. Source itself is left as the
                // reused instance already had it.
                freeIndicator.SourcePosition = position;
            }
        }

        /// <summary>
        /// Removal must be passed the same source object used when adding; removing with null
        /// matches an indicator whose Source is null.
        /// </summary>
        public static void RemovePoisonIndicator(object source)
        {
            if ((bool) Instance)
            {
                Instance.DoRemovePoisonIndicator(source);
            }
        }
        
        private void DoRemovePoisonIndicator(object source)
        {
            RemoveProximityIndicator(poisonIndicators, source);
        }

        public static void RemoveCorrosionIndicator(object source)
        {
            if ((bool) Instance)
            {
                Instance.DoRemoveCorrosionIndicator(source);
            }
        }
        
        private void DoRemoveCorrosionIndicator(object source)
        {
            RemoveProximityIndicator(corrosionIndicators, source);
        }

        public static void RemoveSlowIndicator(object source)
        {
            if ((bool) Instance)
            {
                Instance.DoRemoveSlowIndicator(source);
            }
        }
        
        private void DoRemoveSlowIndicator(object source)
        {
            RemoveProximityIndicator(slowIndicators, source);
        }

        public static void RemoveBlindSpotIndicator(object source)
        {
            if ((bool) Instance)
            {
                Instance.DoRemoveBlindSpotIndicator(source);
            }
        }
        
        private void DoRemoveBlindSpotIndicator(object source)
        {
            RemoveProximityIndicator(blindSpotIndicators, source);
        }

        public static void RemoveAttackIndicator(object source)
        {
            if ((bool) Instance)
            {
                Instance.DoRemoveAttackIndicator(source);
            }
        }
        
        private void DoRemoveAttackIndicator(object source)
        {
            RemoveProximityIndicator(attackIndicators, source);
        }

        public static void RemoveChargeIndicator(object source)
        {
            if ((bool) Instance)
            {
                Instance.DoRemoveChargeIndicator(source);
            }
        }
        
        private void DoRemoveChargeIndicator(object source)
        {
            RemoveProximityIndicator(chargeIndicators, source);
        }

        public static void RemoveScareIndicator(object source)
        {
            if ((bool)Instance)
            {
                Instance.DoRemoveScareIndicator(source);
            }
        }

        private void DoRemoveScareIndicator(object source)
        {
            RemoveProximityIndicator(scareIndicators, source);
        }

        /// <summary>
        /// Scans from the end and stops at the first indicator whose Source equals the given one,
        /// so one call releases at most one instance. Clearing Source and deactivating the instance
        /// marks it free for GetProximityIndicator.
        /// </summary>
        private static void RemoveProximityIndicator(List<DirectionalIndicator> indicators, object source)
        {
            for (var i = indicators.Count - 1; i >= 0; i--)
            {
                var indicator = indicators[i];

                if (indicator.Source != source) continue;
                
                indicator.Source = null;
                indicator.gameObject.SetActive(false);
                return;
            }
        }

        private DirectionalIndicator GetProximityIndicator(List<DirectionalIndicator> indicators,
            DirectionalIndicator prefab)
        {
            // Free means inactive in the hierarchy; the first such instance in list order is
            // switched on and reused before any new one is made.
            foreach (var freeIndicator in indicators.Where(indicator => !indicator.gameObject.activeInHierarchy))
            {
                freeIndicator.gameObject.SetActive(true);
                return freeIndicator;
            }

            // For example, with three instances already in the list and all active this returns
            // null; with two, a third is created.
            if (indicators.Count >= IndicatorLimit) return null;

            Transform parent = null;

            // The parent is chosen by comparing the prefab reference with each serialized prefab
            // field. If none match, parent stays null and Instantiate creates the object without a
            // parent.
            if (prefab == damageIndicatorPrefab)
            {
                parent = damageIndicatorParent;
            }
            else if (prefab == attackIndicatorPrefab)
            {
                parent = attackIndicatorParent;
            }
            else if (prefab == chargeIndicatorPrefab)
            {
                parent = chargeIndicatorParent;
            }
            else if (prefab == corrosionIndicatorPrefab)
            {
                parent = corrosionIndicatorParent;
            }
            else if (prefab == slowIndicatorPrefab)
            {
                parent = slowIndicatorParent;
            }
            else if (prefab == poisonIndicatorPrefab)
            {
                parent = poisonIndicatorParent;
            }
            else if (prefab == scareIndicatorPrefab)
            {
                parent = scareIndicatorParent;
            }
            else if (prefab == blindSpotIndicatorPrefab)
            {
                parent = blindSpotIndicatorParent;
            }

            // The new instance's active state follows the prefab's.
            var newIndicator = Instantiate(prefab, parent);
            // Zeroing the local position puts the new indicator at its parent's origin rather than
            // wherever the prefab was authored.
            newIndicator.transform.localPosition = Vector3.zero;
            // Adding to the list counts the instance against IndicatorLimit and makes it visible
            // to later lookups.
            indicators.Add(newIndicator);

            return newIndicator;
        }
    }
}
