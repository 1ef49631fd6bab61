/*
 * Drives a black CanvasGroup overlay with coroutines. Fading in raises its alpha from 0 to 1 over
 * FadeTime real seconds, and fading out snaps to black, holds one real second, then lowers it to
 * 0; each calls its callback when done. Starting either fade stops any fade still running, and
 * FadeToBlackAndBack runs the two in sequence. Unscaled time keeps the fades running when
 * Time.timeScale is 0.
 */
using System.Collections;
using UnityEngine;

namespace SceneLogic
{
    public class SceneTransition : ProtectedSingletonBehavior<SceneTransition>
    {
        [SerializeField]
        private CanvasGroup blackFade;

        private Coroutine fadeInProcess;

        private Coroutine fadeOutProcess;

        public const float FadeTime = 1.0f;

        /// <summary>
        /// True from StartFadeIn until that fade-in coroutine reaches its end and clears the field.
        /// </summary>
        public static bool FadingIn => Exists && Instance.fadeInProcess != null;

        protected override void ProcessAwake()
        {
            blackFade.alpha = 0.0f;
        }

        public static void FadeToBlackAndBack(System.Action halfComplete = null, System.Action fullComplete = null)
        {
            if ((bool)Instance)
            {
                Instance.DoFadeToBlackAndBack(halfComplete, fullComplete);
            }
        }

        private void DoFadeToBlackAndBack(System.Action halfComplete = null, System.Action fullComplete = null)
        {
            StartCoroutine(FadeToBlackAndBackRoutine(halfComplete, fullComplete));
        }

        public static void StartFadeIn(System.Action onFadeEnd)
        {
            if ((bool)Instance)
            {
                Instance.DoStartFadeIn(onFadeEnd);
            }
        }

        private void DoStartFadeIn(System.Action onFadeEnd)
        {
            StopProcesses();
            fadeInProcess = StartCoroutine(FadeIn(onFadeEnd));
        }

        public static void StartFadeOut(System.Action onFadeEnd)
        {
            if ((bool)Instance)
            {
                Instance.DoStartFadeOut(onFadeEnd);
            }
        }

        private void DoStartFadeOut(System.Action onFadeEnd)
        {
            StopProcesses();
            fadeOutProcess = StartCoroutine(FadeOut(onFadeEnd));
        }

        private IEnumerator FadeToBlackAndBackRoutine(System.Action halfComplete, System.Action fullComplete)
        {
            // Yielding the enumerators directly runs them inside this coroutine, so halfComplete
            // fires at full black and fullComplete after the fade back.
            yield return FadeIn(halfComplete);

            yield return FadeOut(fullComplete);
        }

        private IEnumerator FadeIn(System.Action onFadeEnd)
        {
            float currentFadeTime = 0.0f;
            // Each frame adds real elapsed time, so the fade takes about one second; at 60 frames
            // per second that is about 60 steps.
            while (currentFadeTime < FadeTime)
            {
                yield return null;
                currentFadeTime += Time.unscaledDeltaTime;
                float lerp = LerpFunctions.SmoothStep(currentFadeTime / FadeTime);
                blackFade.alpha = Mathf.Lerp(0, 1, lerp);
            }

            onFadeEnd?.Invoke();

            fadeInProcess = null;
        }

        private IEnumerator FadeOut(System.Action onFadeEnd)
        {
            float currentFadeTime = 0.0f;
            blackFade.alpha = 1;

            // Holds full black for one real second before fading back, so a fade-out takes about
            // two seconds in total.
            yield return new WaitForSecondsRealtime(1.0f);

            while (currentFadeTime < FadeTime)
            {
                yield return null;
                currentFadeTime += Time.unscaledDeltaTime;
                float lerp = LerpFunctions.SmoothStep(currentFadeTime / FadeTime);
                blackFade.alpha = Mathf.Lerp(1, 0, lerp);
            }

            // Forces full transparency in case the final eased step did not land exactly on 0.
            blackFade.alpha = 0.0f;

            onFadeEnd?.Invoke();

            fadeOutProcess = null;
        }

        private void StopProcesses()
        {
            if (fadeInProcess != null)
            {
                StopCoroutine(fadeInProcess);
            }

            if (fadeOutProcess != null)
            {
                StopCoroutine(fadeOutProcess);
            }
        }
    }
}
