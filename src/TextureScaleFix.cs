/*
 * Tiles the first child MeshRenderer's texture by this object's local X and Z scale on Awake.
 */
using UnityEngine;

public class TextureScaleFix : MonoBehaviour
{
    private void Awake()
    {
        GetComponentInChildren<MeshRenderer>().material.mainTextureScale =
            new Vector2(transform.localScale.x, transform.localScale.z);
    }
}
