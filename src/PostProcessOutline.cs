using System;
using UnityEngine.Rendering.PostProcessing;

/// <summary>
/// The outline post effect that the Outlines option switches on and off through its active flag.
/// </summary>
[Serializable]
public sealed class PostProcessOutline : PostProcessEffectSettings
{
}
