/*
 * Serialized settings for generated gradient textures: an output path, texture dimensions and an
 * HDR gradient.
 */
using UnityEngine;

public class GradientGeneratorSettings : ScriptableObject
{
    public string Path = @"/Textures/GradientTextures/Gradient";
    public Vector2Int Dimensions = new Vector2Int(256, 64);
    [GradientUsage(true)]
    public Gradient Gradient = new Gradient();
}
