/*
 * Sets the canvas scaler's width/height match from how far the screen aspect ratio is from the
 * reference resolution's. It runs on enable and on each resolution change.
 */
using System;
using Michsky.UI.Dark;
using UnityEngine;
using UnityEngine.UI;
using Utility.Attribute;

[RequireComponent(typeof(CanvasScaler))]
public class CanvasAspectMatch : MonoBehaviour
{
    [GetComponent(SearchMode.Self)]
    public CanvasScaler CanvasScaler;

    private const float AspectRatioDeltaThreshold = .2f;

    private void Awake()
    {
        QualityManager.ResolutionChanged += AspectMatch;
    }

    private void OnDestroy()
    {
        QualityManager.ResolutionChanged -= AspectMatch;
    }

    private void OnEnable()
    {
        AspectMatch();
    }

    private void AspectMatch()
    {
        var referenceAspectRatio = CanvasScaler.referenceResolution.x / CanvasScaler.referenceResolution.y;

        float screenWidth;
        float screenHeight;
        
        if (Application.isEditor && Camera.main)
        {
            var mainCamera = Camera.main;
            screenWidth = mainCamera.pixelWidth;
            screenHeight = mainCamera.pixelHeight;
        }
        else
        {
            screenWidth = Screen.currentResolution.width;
            screenHeight = Screen.currentResolution.height;
        }
        
        var screenAspectRatio = screenWidth / screenHeight;

        // With a 1920x1080 reference (1.78), a 1920x1200 screen (1.6) is within 0.2 and blends at
        // 0.5. A 2560x1080 screen (2.37) is wider and matches height (1), and a 1024x768 screen
        // (1.33) is narrower and matches width (0).
        if (Math.Abs(screenAspectRatio - referenceAspectRatio) < AspectRatioDeltaThreshold)
        {
            CanvasScaler.matchWidthOrHeight = .5f;
        }
        else if (screenAspectRatio > referenceAspectRatio) // The screen aspect ratio is wider than the reference resolution
        {
            CanvasScaler.matchWidthOrHeight = 1f;
        }
        else // The screen aspect ratio is narrower than the reference resolution
        {
            CanvasScaler.matchWidthOrHeight = 0f;
        }
    }
}
