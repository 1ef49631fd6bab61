/*
 * Gives the mesh renderer a material picked at random from weighted options, through
 * IWeightedOption.GetRandomOption. This runs on Awake and can also be run from the component's
 * context menu in the editor.
 */
using System;
using UnityEngine;
using Utility.Attribute;

[RequireComponent(typeof(MeshRenderer))]
public class RandomMaterial : MonoBehaviour
{
    [Serializable]
    class MaterialOption : IWeightedOption<MaterialOption>
    {
        [SerializeField] 
        private Material material;
        public Material Material => material;
        /// <summary>
        /// Each option's weight is limited to 0 to 1 in the inspector.
        /// </summary>
        [SerializeField, Range(0, 1)]
        private float weight;
        public float Weight => weight;
    }
    
    [GetComponent(SearchMode.Self)]
    [SerializeField] 
    MeshRenderer meshRenderer;
    
    [SerializeField]
    MaterialOption[] materialOptions;

    void Awake()
    {
        SetRandomMaterial();
    }

    [ContextMenu("Set Random Material")]
    public void SetRandomMaterial()
    {
        // With no options, the renderer keeps its current material.
        if (materialOptions == null || materialOptions.Length < 1)
        {
            return;
        }

        var material = IWeightedOption<MaterialOption>.GetRandomOption(materialOptions).Material;
        
        meshRenderer.material = material;
    }
}
