/*
 * Pulses the emission color of its listed renderers back and forth between a start and an end
 * color while enabled. StartEmitting and StopEmitting switch the pulse on and off, with
 * StopEmitting also resetting each renderer to the start color, and FlashOnce plays one short fade
 * from the end color back to the start color.
 */
using UnityEngine;

public class EmissionLerp : MonoBehaviour
{
    [SerializeField] private MeshRenderer[] emissiveMaterials;
    [SerializeField] private SkinnedMeshRenderer[] emissiveMaterialsSkinned;
    
    public SkinnedMeshRenderer[] SkinnedMeshRenderers => emissiveMaterialsSkinned;
    public MeshRenderer[] MeshRenderers => emissiveMaterials;
    public float LerpTime { get; set; } = DefaultLerpTime;
    public const float DefaultLerpTime = 1f;


    public Color DefaultColor { get; set; } = Color.white;
    private Color startColor = Color.clear;
    [SerializeField] private Color endColor = Color.grey;
    private static readonly int EmissionColor = Shader.PropertyToID("_EmissionColor");

    public static Color HitFlashEnemy = new Color(0.3f, 0.25f, 0f);
    public static Color HitFlashFleshWall = new Color(0.2f, 0f, 0f);
    public static Color ChargeFlashColor   = new Color(0.4941176f, 0.4078431f, 0f);
    public static Color ActionFlashColor = new Color(0f, 0.25f, 0f);
    public static Color DefenseFlashColor = new Color(0f, 0.35f, 0.75f);

    private float currentLerpTime;

    public void SetEndColor(Color newColor)
    {
        endColor = newColor;
    }
    
    public void SetStartColor(Color newColor)
    {
        startColor = newColor;
    }
    
    [SerializeField] private float overrideLerpTime = -1f;
    private bool lerpingToWhite = true;

    private void Awake()
    {
        // The default of -1 keeps LerpTime at DefaultLerpTime, one second.
        if (overrideLerpTime > -1)
        {
            LerpTime = overrideLerpTime;
        }
    }

    public void StopEmitting()
    {
        enabled = false;
        lerpingToWhite = true;
        currentLerpTime = 0;

        foreach (var mat in emissiveMaterials)
        {
            MaterialPropertyBlockHelper.SetMaterialColor(mat, EmissionColor, startColor);
        }

        foreach (var mat in emissiveMaterialsSkinned)
        {
            MaterialPropertyBlockHelper.SetMaterialColor(mat, EmissionColor, startColor);
        }
    }
    public void StartEmitting(bool startFull = false)
    {
        if (startFull)
        {
            // Starting full runs the first leg from the end color to the start color.
            lerpingToWhite = false;
        }
        enabled = true;
    }

    private bool flashOnce;
    public void FlashOnce()
    {
        StopEmitting();
        flashOnce = true;
        // LerpTime is set to 0.25 after StartEmitting; the first frame shows the full end color,
        // which then fades to the start color over 0.25 seconds.
        StartEmitting(true);
        LerpTime = 0.25f;
    }

    private void Emit()
    {
        // Each leg lasts LerpTime; when it runs out the timer resets and the direction flips,
        // while a single flash stops here instead.
        if (currentLerpTime > LerpTime)
        {
            currentLerpTime = 0;
            lerpingToWhite  = !lerpingToWhite;

            if (flashOnce)
            {
                flashOnce = false;
                StopEmitting();
                return;
            }
        }

        // E.g. with LerpTime 1, 0.25 seconds into a leg toward the end color gives a color a
        // quarter of the way from start to end.
        float t         = currentLerpTime / LerpTime;
        Color newColor = Color.Lerp(lerpingToWhite ? startColor : endColor, lerpingToWhite ? endColor : startColor, t);

        foreach (var mat in emissiveMaterialsSkinned)
        {
            MaterialPropertyBlockHelper.SetMaterialColor(mat, EmissionColor, newColor);
        }

        foreach (var mat in emissiveMaterials)
        {
            MaterialPropertyBlockHelper.SetMaterialColor(mat, EmissionColor, newColor);
        }

        // Unscaled time keeps the pulse running when Time.timeScale is zero.
        currentLerpTime += Time.unscaledDeltaTime;
    }

    /// <summary>
    /// These editor context menu actions fill the arrays from this object and its children.
    /// </summary>
    [ContextMenu("Populate Meshes")]
    public void PopulateMeshes()
    {
        emissiveMaterials = GetComponentsInChildren<MeshRenderer>();
    }
    
    [ContextMenu("Populate Skinned Meshes")]
    public void PopulateSkinnedMeshes()
    {
        emissiveMaterialsSkinned = GetComponentsInChildren<SkinnedMeshRenderer>();
    }

    private void Update()
    {
        Emit();
    }
}
