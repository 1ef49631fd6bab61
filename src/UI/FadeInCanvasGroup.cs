/*
 * Fades a CanvasGroup's alpha from 0 to 1 over fadeInTime seconds each time the object is enabled,
 * and stops the fade if the object is disabled mid-way.
 */
using System.Collections;
using UnityEngine;

namespace UI
{
    public class FadeInCanvasGroup : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup canvasGroup;

        [SerializeField]
        private float fadeInTime = 1;

        private Coroutine fadeCoroutine;
        
        private void OnValidate()
        {
            // Fills the reference in the editor from the same GameObject when it is left empty.
            if (!canvasGroup) canvasGroup = GetComponent<CanvasGroup>();
        }

        private void OnEnable()
        {
            fadeCoroutine = StartCoroutine(FadeIn());
        }

        private void OnDisable()
        {
            if (fadeCoroutine != null) StopCoroutine(fadeCoroutine);
        }

        private IEnumerator FadeIn()
        {
            var currentFadeTime = 0f;

            // With fadeInTime 0 or less the loop never runs and alpha is left unchanged.
            while (currentFadeTime < fadeInTime)
            {
                // Unscaled time keeps the fade running while Time.timeScale is 0, such as during a
                // pause.
                currentFadeTime += Time.unscaledDeltaTime;
                
                canvasGroup.alpha = Mathf.Lerp(0, 1, currentFadeTime / fadeInTime);

                if (currentFadeTime > fadeInTime)
                {
                    canvasGroup.alpha = 1;
                }

                yield return null;
            }
        }
    }
}
