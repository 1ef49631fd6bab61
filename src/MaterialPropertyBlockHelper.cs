/*
 * Extension methods that read and write one color on a renderer through a single lazily created
 * MaterialPropertyBlock, reused by every call.
 */
using UnityEngine;

public static class MaterialPropertyBlockHelper {
    private static MaterialPropertyBlock materialPropertyBlockInstance;
    private static MaterialPropertyBlock MaterialPropertyBlockInstance {
        get => materialPropertyBlockInstance ?? (materialPropertyBlockInstance = new MaterialPropertyBlock());
    }
    public static void SetMaterialColor(this Renderer renderer, int nameID, Color targetColor) {
        // Unity's overloaded equality makes this return early for a destroyed renderer as well as
        // a null one.
        if (renderer == null) {
            return;
        }
        
        // Loading the renderer's current block first keeps its other overrides when the block is
        // written back.
        renderer.GetPropertyBlock(MaterialPropertyBlockInstance);
        MaterialPropertyBlockInstance.SetColor(nameID, targetColor);
        renderer.SetPropertyBlock(MaterialPropertyBlockInstance);
    }

    public static Color GetMaterialColor(this Renderer renderer, int nameID) {
        
        if (renderer == null) return Color.clear;

        renderer.GetPropertyBlock(MaterialPropertyBlockInstance);
        // Falls back to the shared material's value when the block has no override for the
        // property, and to Color.clear when neither has it.
        if (!MaterialPropertyBlockInstance.HasColor(nameID)) {
            return renderer.sharedMaterial.HasColor(nameID) ? renderer.sharedMaterial.GetColor(nameID) : Color.clear;
        }
        return MaterialPropertyBlockInstance.GetColor(nameID);
    }
}
