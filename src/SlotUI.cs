/*
 * Drives a slot's visuals: a looping scale pulse started by Pulsate and a single left-and-back
 * nudge started by Shake. It also turns the durability bar, level badge and destroyed icon on and
 * off. Awake records AnimationRoot's rest and target position and scale once. Update then advances
 * both animations each frame on unscaled time, so they run even with the time scale at zero.
 */
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

public class SlotUI : MonoBehaviour
{
    public bool EnabledOnce { get; set; }

    
    // Vars.
    public RectTransform AnimationRoot;
    public Image WeaponIcon;
    public Image DestroyedIcon;
    public Image IconBorderSelect;
    public Image[] BordersToChangeColor = null;
    public GameObject levelParent;
    public TextMeshProUGUI levelText;
    public ProgressBar DurabilityBar;
    public ButtonPrompt ButtonPrompt;
    
    // Helpers.
    private const float PulsateTimer = 0.25f;
    private bool pulsate = false;
    private bool? shakeIn = null;
    private bool pulsateIn = false;
    private float pulsateTime = 0f;
    private float pulsateRatio = 0f;
    private const float ShakeTimer = 0.1f;
    private float shakeTime = 0f;

    private Vector3 initialPos;
    private Vector3 targetPos;
    private Vector3 initialScale;
    private Vector3 targetScale;


    // Functions.
    private void Awake()
    {
        // Without an animation root the component disables itself, so Update never touches a
        // missing transform.
        if (AnimationRoot == null)
        {
            enabled = false;
            return;
        }

        initialPos = AnimationRoot.anchoredPosition;
        // The shake target is 10 units left of rest, and the pulse target is 3.5% larger.
        targetPos = AnimationRoot.anchoredPosition + Vector2.left * 10f;
        initialScale = AnimationRoot.transform.localScale;
        targetScale = AnimationRoot.transform.localScale * 1.035f;
    }

    private void Update()
    {
        DoPulsate();
        DoShake();
    }

    private void DoPulsate()
    {
        // While not pulsing, the scale is reset every frame, so stopping mid-pulse snaps back to
        // rest.
        if (!pulsate)
        {
            AnimationRoot.transform.localScale = initialScale;
            return;
        }
        
        pulsateTime += Time.unscaledDeltaTime;

        // A ratio under 0.25 shortens each half-pulse from 0.25 to 0.1875 seconds.
        var pulseTime = pulsateRatio < 0.25f ? PulsateTimer * 0.75f : PulsateTimer;
        var pulseLerp = LerpFunctions.Coserp(pulsateTime / pulseTime);
        
        if (pulsateIn)
        {
            AnimationRoot.transform.localScale = Vector3.Lerp(initialScale, targetScale, pulseLerp);
            // A half-cycle ends once the eased value exceeds 1. The direction then flips and the
            // timer restarts.
            if (pulseLerp > 1)
            {
                pulsateTime = 0f;
                pulsateIn = false;
            }

            return;
        }
        
        AnimationRoot.transform.localScale = Vector3.Lerp(targetScale, initialScale, pulseLerp);
        if (pulseLerp > 1)
        {
            pulsateTime = 0f;
            pulsateIn = true;
        }
    }

    private void DoShake()
    {
        if (!shakeIn.HasValue)
        {
            return;
        } 
        
        shakeTime += Time.unscaledDeltaTime;

        var shakeLerp = LerpFunctions.Coserp(shakeTime / ShakeTimer);
        
        if (shakeIn.Value)
        {
            AnimationRoot.anchoredPosition = Vector3.Lerp(initialPos, targetPos, shakeLerp);
            if (shakeLerp > 1)
            {
                shakeTime = 0f;
                shakeIn = false;
            }

            return;
        }
        
        AnimationRoot.anchoredPosition = Vector3.Lerp(targetPos, initialPos, shakeLerp);
        if (shakeLerp > 1)
        {
            // After the return leg the shake stops until Shake is called again.
            shakeIn = null;
        }
    }

    public void Pulsate(float ratio)
    {
        // Ratios above 0.5 stop the pulse. Each call with a lower ratio restarts it on the growing
        // leg: for example, 0.2 pulses fast and 0.4 at normal speed.
        pulsate = ratio <= 0.5f;
        if (pulsate)
        {
            pulsateIn = true;
            pulsateTime = 0f;
        }

        pulsateRatio = ratio;
    }
    
    public void Shake()
    {
        shakeIn = true;
        shakeTime = 0f;
    }

    public void ActivateBarAndLevelUI(bool activate)
    {
        DurabilityBar.gameObject.SetActive(activate);
        levelParent.SetActive(activate);

        // Turning the UI off also resets the border colours to white. It shows the destroyed icon
        // when one is assigned.
        if (!activate)
        {
            foreach (var image in BordersToChangeColor)
            {
                image.color = Color.white;
            }
        }

        if (DestroyedIcon)
        {
            DestroyedIcon.gameObject.SetActive(!activate);
        }
    }
}
