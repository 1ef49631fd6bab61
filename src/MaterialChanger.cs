/*
 * Swaps a renderer's materials for a configured set. Unless the outline color is Color.clear, it
 * then sets that color through a per-renderer property block and an outline width on each shared
 * material.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;
using Utility.Attribute;

public class MaterialChanger : MonoBehaviour {
    

    [SerializeField][GetComponent(SearchMode.Self)] private Renderer myRenderer;
    [SerializeField] private Material[] materialsToUse;

    /// <summary>
    /// Any value above -1 overrides the 0.01 default, so 0 gives zero width; -1 or lower keeps the
    /// default.
    /// </summary>
    [SerializeField] private float outlineWidthOverride = -1f;
    
    private const float DefaultOutlineWidth = 0.01f;

    private static readonly int OutlineColorID = Shader.PropertyToID("_OutlineColor");
    private static readonly int OutlineWidthID = Shader.PropertyToID("_Outline");
        
    public void ChangeMaterial(Color outlineColor) {
        myRenderer.materials = materialsToUse;

        if (outlineColor == Color.clear) {
            return;
        }

        MaterialPropertyBlockHelper.SetMaterialColor(myRenderer, OutlineColorID, outlineColor);
        // The width is written to the shared material objects, so every renderer using them sees
        // it. The color, by contrast, stays per renderer.
        foreach (var myRendererMaterial in myRenderer.sharedMaterials) {
            var valLoc = outlineWidthOverride > -1f ? outlineWidthOverride : DefaultOutlineWidth;;
            myRendererMaterial.SetFloat(OutlineWidthID, valLoc);
        }
    }
}
