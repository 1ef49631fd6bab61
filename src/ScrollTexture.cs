/*
 * Scrolls a texture offset over time, applied to a terrain layer and/or a renderer's main texture,
 * either on its own material instance or on the shared material.
 */
using UnityEngine;

public class ScrollTexture : MonoBehaviour
{
    [SerializeField] private Renderer meshRenderer;
    [SerializeField] private float speed = 1f;
    [SerializeField] private TerrainLayer terrainLayer;
    [SerializeField] private bool sharedMaterial;
    public Vector2 Scroll = new Vector2(0.05f, 0.05f);
    /// <summary>
    /// Accumulates speed times Scroll per second. With the defaults it grows by 0.05 per second on
    /// each axis.
    /// </summary>
    private Vector2 Offset = new Vector2(0f, 0f);

    private static readonly int MainTex = Shader.PropertyToID("_MainTex");
    
    public void ResetOffset()
    {
        // Renderer.material gives this renderer its own material instance, so only this object is
        // reset.
        meshRenderer.material.SetTextureOffset(MainTex, Vector2.zero);
    }

    void OnDestroy()
    {
        // Shared materials and terrain layers are assets whose edits persist in the editor, so
        // they are zeroed on destroy only there.
        if (!Application.isEditor) return;

        if (sharedMaterial)
        {
            meshRenderer.sharedMaterial.SetTextureOffset(MainTex, Vector2.zero);
        }

        if (terrainLayer)
        {
            terrainLayer.tileOffset = Vector2.zero;
        }
    }

    void Update()
    {
        Offset += speed * Time.deltaTime * Scroll;

        if (terrainLayer)
        {
            terrainLayer.tileOffset = Offset;
        }

        // Terrain-only setups may leave meshRenderer empty; the terrain offset is already applied
        // above.
        if (!meshRenderer) return;


        if (sharedMaterial)
        {
            meshRenderer.sharedMaterial.SetTextureOffset(MainTex, Offset);
        }
        else
        {
            meshRenderer.material.SetTextureOffset(MainTex, Offset);
        }
    }
}
