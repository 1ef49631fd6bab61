/*
 * Flashes the emission of a set of renderers. Initialize records the property IDs and each
 * renderer's starting base and emission colors. Flash sets emission to a target color and enables
 * the component. Update then fades back over FlashDuration in unscaled time and disables itself.
 * The start-color arrays are sized from the renderers present at Initialize, which must run before
 * the other calls.
 */
using UnityEngine;

[StartDisabled]
public class HitFlash : MonoBehaviour
{
	[SerializeField] Renderer[] renderers;

	private int BaseColorID { get; set; }
	private int EmissionColorID { get; set; }
	private float FlashDuration { get; set; }
	private Color TargetEmissionColor { get; set; }

	private float flashTime;
    private Color[] startBaseColors;

    private Color[] startEmissionColors;

    private Color? currentTargetBaseColor;
	
    
    private void OnDisable()
    {
		// Disabling in mid-flash puts every renderer back to its recorded emission color.
		ResetEmission();
	}

    public void Initialize(int baseColorID, int emissionColorID, float flashDuration = 0.2f)
    {
        BaseColorID = baseColorID;
        EmissionColorID = emissionColorID;
        FlashDuration = flashDuration;

        startBaseColors = new Color[renderers.Length];
        startEmissionColors = new Color[renderers.Length];

        int index = 0;
        foreach (var materialRenderer in renderers)
        {
            startEmissionColors[index] = materialRenderer.GetMaterialColor(EmissionColorID);
            startBaseColors[index] = materialRenderer.GetMaterialColor(BaseColorID);
            index++;
        }
    }

    private void ResetEmission()
    {
		int index = 0;
		foreach (var materialRenderer in renderers)
		{
			if (materialRenderer)
				materialRenderer.SetMaterialColor(EmissionColorID, startEmissionColors[index]);
			index++;
		}
    }

    public void SetRenderers(Renderer[] newRenderers)
    {
        renderers = newRenderers;
    }

    public void SetBaseColors(Color color)
    {
		// Replaces the stored start colors that LerpBaseColor uses as its origin.
		for (int index = 0; index < startBaseColors.Length; index++)
		{
            startBaseColors[index] = color;
		}
    }

    public void EnableRenderers(bool enable)
    {
        foreach (var renderer in renderers)
        {
            renderer.enabled = enable;
        }
    }

    public void LerpBaseColor(Color targetColor, float t)
    {
        int index = 0;
        foreach (var materialRenderer in renderers)
        {
            var startColor = startBaseColors[index];
            index++;
            if (materialRenderer)
                materialRenderer.SetMaterialColor(BaseColorID, Color.Lerp(startColor, targetColor, t));
        }

        // Remembered for MatchWithTargetBaseColor, which does nothing until a first lerp.
        currentTargetBaseColor = targetColor;
    }

    public void MatchWithTargetBaseColor(Renderer rendererToMatch)
    {
        if(currentTargetBaseColor.HasValue)
        {
			rendererToMatch.SetMaterialColor(BaseColorID, currentTargetBaseColor.Value);
        }
    }

    public void Flash(Color targetEmissionColor)
    {
		ResetEmission();
        // Resetting the timer restarts the fade even when a previous flash is still running.
        flashTime = 0;
        TargetEmissionColor = targetEmissionColor;

		foreach (var materialRenderer in renderers)
		{
			if (materialRenderer)
				materialRenderer.SetMaterialColor(EmissionColorID, TargetEmissionColor);
		}

		enabled = true;
	}

    private void Update()
    {
        flashTime += Time.unscaledDeltaTime;
        // Fade progress: with FlashDuration 0.2 and 0.1 s elapsed, m is 0.5, halfway back to the
        // start color; past 1 the start color is set and the component disables itself.
        float m = flashTime / FlashDuration;

        int index = 0;
        foreach (var materialRenderer in renderers)
        {
            if (materialRenderer)
            {
                Color currentEmissionColor = TargetEmissionColor;
                Color currentEmissionBaseColor = startEmissionColors[index];

                if (m > 1f)
                {
                    materialRenderer.SetMaterialColor(EmissionColorID, currentEmissionBaseColor);
                    enabled = false;
                }
                else
                {
                    var hitFlashColor = Color.Lerp(currentEmissionColor, currentEmissionBaseColor, m);

                    materialRenderer.SetMaterialColor(EmissionColorID, hitFlashColor);
                }
            }

            index++;
        }
    }
}
