/*
 * Shows a brief marker for each hit. A blocked hit gets a block marker and sound; otherwise a crit
 * gets a larger red marker with its sound, and a normal hit gets a plain white marker. Every hit
 * hides all markers and restarts a single 0.2 second timer that hides them, so rapid hits leave
 * only the newest marker visible.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    [System.Serializable]
    public class HitMarkerUI : ProtectedSingletonBehavior<HitMarkerUI>
    {
        [SerializeField] private GameObject hitMarker;
        [SerializeField] private GameObject hitMarkerCrit;
        [SerializeField] private GameObject hitMarkerBlock;
        [SerializeField] private Image hitMarkerCenter;
        [SerializeField] private Image hitMarkerCritCenter;
        [SerializeField] private Image hitMarkerCritBorder;
        [SerializeField] private SfxGroup critSfx;
        [SerializeField] private SfxGroup blockSfx;

        public static void ActivateHitMarker(HitDetection.HitData hitData)
        {
            if (Instance)
            {
                Instance.DoActivateHitMarker(hitData);
            }
        }

        void DoActivateHitMarker(HitDetection.HitData hitData)
        {
            // Clearing the markers first and cancelling this owner's pending action makes the 0.2
            // second hide count from the latest hit.
            DelayedDeactivate();

            // A blocked hit takes precedence over a crit flag.
            if (hitData.Blocked)
            {
                hitMarkerBlock.SetActive(true);
                blockSfx.Play();
            }
            else
            {
                if (hitData.Crit)
                {
                    hitMarkerCrit.SetActive(true);
                    // Scale and colour are set again on each hit, so every crit shows at 1.5 times
                    // size in red.
                    hitMarkerCrit.transform.localScale = 1.5f * Vector3.one;

                    var critColor = Color.red;
                    hitMarkerCritCenter.color = critColor;
                    hitMarkerCritBorder.color = critColor;

                    critSfx.Play();
                }
                else
                {
                    hitMarker.SetActive(true);
                    hitMarker.transform.localScale = Vector3.one;

                    var normalColor = Color.white;
                    hitMarkerCenter.color = normalColor;
                }
            }
        }

        void DeactivateHitMarker()
        {
            hitMarker.SetActive(false);
            hitMarkerCrit.SetActive(false);
            hitMarkerBlock.SetActive(false);
        }

        void DelayedDeactivate()
        {
            DeactivateHitMarker();

            DelayedActionController.StopOwnerActions(this);
            DelayedActionController.StartAction(DeactivateHitMarker, 0.2f, this);
        }
    }
}
