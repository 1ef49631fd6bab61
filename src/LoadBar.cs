/*
 * Singleton loading screen. FadeThenLoad fades the overlay in over one unscaled second, then runs
 * the callback that starts loading. SetAsyncOperation hands over the load's AsyncOperation, and
 * Update mirrors its progress on the bar until it is done, then hides the overlay and disables
 * itself.
 */
using System;
using System.Collections;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class LoadBar: ProtectedSingletonBehavior<LoadBar>
{
    [SerializeField] private RectTransform root;
    [SerializeField] private Image loadingBarImage;
    [SerializeField] private CanvasGroup canvasGroup;
    
    private AsyncOperation asyncOperation;
    private float startLoadTimeStamp;
    private Coroutine beginLoadProcess;
    
    protected override void ProcessAwake()
    {
        Reset();
    }
    
    private void Update()
    {
        // Waits until the fade has finished, an operation is set, and 0.1 s of real time has
        // passed since the fade ended.
        if (beginLoadProcess is not null || asyncOperation is null || Time.realtimeSinceStartup - startLoadTimeStamp < 0.1f) return;

        if (asyncOperation.isDone)
        {
            Reset();
            
            return;
        }

        // Progress of 0.99 and above is not shown, so the bar holds its last value until isDone.
        if (asyncOperation.progress < 0.99f)
        {
            loadingBarImage.fillAmount = asyncOperation.progress;
        }
    }

    public static void FadeThenLoad(Action startLoadCallback)
    {
        if (Instance) Instance.DoFadeThenLoad(startLoadCallback);
    }

    private void DoFadeThenLoad(Action startLoadCallback)
    {
        // A request made while a fade or load is running is ignored.
        if (beginLoadProcess is null && asyncOperation is null)
        {
            beginLoadProcess = StartCoroutine(FadeThenStartLoad(startLoadCallback));
        }
    }

    public static void SetAsyncOperation(AsyncOperation op)
    {
        if (Instance) Instance.DoSetAsyncOperation(op);
    }

    private void DoSetAsyncOperation(AsyncOperation op)
    {
        asyncOperation = op;
        enabled = true;
    }

    private IEnumerator FadeThenStartLoad(Action startLoadCallback)
    {
        root.gameObject.SetActive(true);
        
        float timer = 0.0f;
        while (timer < 1.0f)
        {
            timer += Time.unscaledDeltaTime;

            // Unscaled time keeps the fade running even when timeScale is 0.
            canvasGroup.alpha = LerpFunctions.SmoothStep(Mathf.Lerp(0.0f, 1.0f, timer / 1.0f));

            yield return null;
        }

        canvasGroup.alpha = 1.0f;
        
        startLoadTimeStamp = Time.realtimeSinceStartup;
        
        startLoadCallback?.Invoke();

        beginLoadProcess = null;
    }
    
    private void Reset()
    {
        asyncOperation = null;
        root.gameObject.SetActive(false);
        canvasGroup.alpha = 0.0f;
        loadingBarImage.fillAmount = 0.0f;
        // Disabling stops Update until SetAsyncOperation enables the component again.
        enabled = false;
    }
}
