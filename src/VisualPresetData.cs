/*
 * A visual settings asset, made from the Game Data menu, whose read-only properties expose four
 * on-off switches and six slider values for another class to apply.
 */
using UnityEngine;

/// <summary>
/// A visual settings preset that QualityManager applies through its switches and sliders.
/// </summary>
[CreateAssetMenu(menuName = "Game Data/Visual Preset Data")]
public class VisualPresetData : ScriptableObject
{
    [SerializeField] private bool shadows = true;
    [SerializeField] private bool scanlines;
    [SerializeField] private bool outlines = true;
    [SerializeField] private bool gradients = true;
    /// <summary>
    /// Range only limits the inspector slider to 0 to 1, so code can still store any float here;
    /// 0.5 puts each slider in the middle by default.
    /// </summary>
    [Range(0f, 1f)]
    [SerializeField] private float blur = 0.5f;
    [Range(0f, 1f)]
    [SerializeField] private float blend = 0.5f;
    [Range(0f, 1f)]
    [SerializeField] private float grain = 0.5f;
    [Range(0f, 1f)]
    [SerializeField] private float contrast = 0.5f;
    [Range(0f, 1f)]
    [SerializeField] private float brightness = 0.5f;
    [Range(0f, 1f)]
    [SerializeField] private float saturation = 0.5f;

    /// <summary>
    /// The properties have no setters, so callers read a preset without changing the asset.
    /// </summary>
    public bool Shadows => shadows;
    public bool Scanlines => scanlines;
    public bool Outlines => outlines;
    public bool Gradients => gradients;
    public float Blur => blur;
    public float Blend => blend;
    public float Grain => grain;
    public float Contrast => contrast;
    public float Brightness => brightness;
    public float Saturation => saturation;
}
