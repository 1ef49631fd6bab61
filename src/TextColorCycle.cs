/*
 * Fades text in after a one-second delay, then cycles its colour endlessly through seven fixed
 * colours. Update counts unscaled time, so the effect runs even with the time scale at zero.
 */
using TMPro;
using UnityEngine;

public class TextColorCycle : MonoBehaviour
{
    public TextMeshProUGUI Text;
    public CanvasGroup CanvasGroup;

    private Color32[] colors;
    private float colorTime;
    private float alphaTime;
    const float AnimateTime = 0.25f;
    private int index = 0;
    private bool startAnimating;
    

    private void Awake()
    {
        CanvasGroup.alpha = 0f;
    }
    
    private void Start()
    {
        colors = new Color32[]
        {
            new Color32(255, 0, 0, 255),
            new Color32(255, 165, 0, 255),
            new Color32(255, 255, 0, 255),
            new Color32(0, 255, 0, 255),
            new Color32(0, 0, 255, 255),
            new Color32(75, 0, 130, 255),
            new Color32(238, 130, 238, 255)
        };
    }
    
    private void Update()
    {
        alphaTime += Time.unscaledDeltaTime;
        // For the first second nothing changes. The alpha timer then restarts, so the fade begins
        // from zero.
        if (!startAnimating)
        {
            if (alphaTime < 1f)
            {
                return;
            }

            startAnimating = true;
            alphaTime = 0f;
        }
        
        colorTime += Time.unscaledDeltaTime;

        // Alpha reaches full after 0.5 seconds. Each colour blends into the next over 0.25
        // seconds, wrapping from the seventh back to the first.
        CanvasGroup.alpha = Mathf.Lerp(0f, 1f, alphaTime / (AnimateTime * 2f));
        Text.color = Color.Lerp(colors[index % 7], colors[(index + 1) % 7], colorTime / AnimateTime);
        
        if (colorTime > AnimateTime)
        {
            ++index;
            colorTime = 0f;
        }
    }
}
