/*
 * Box-shaped cell that scales its mesh and adopts transforms whose position lies inside its bounds
 * under a module root. It can hand every adopted child back to its own parent, and deletes itself
 * when it adopted nothing.
 */
using DunGen;
using UnityEngine;

public class BoundsCell : MonoBehaviour
{
    #region Fields
    [SerializeField]
    private Transform moduleRoot;
    [SerializeField]
    private GameObject meshObject;
    #endregion

    public void SetSize(Vector3 size)
    {
        meshObject.transform.localScale = size;
    }

    public void AttachIfWithinBounds(Transform transformToParent)
    {
        Bounds bounds = UnityUtil.CalculateObjectBounds(gameObject, false, false, true);
        // Keeps the computed size but centres the box on this transform.
        bounds.center = transform.position;

        if (bounds.Contains(transformToParent.position))
        {
            transformToParent.SetParent(moduleRoot);
        }
    }

    [ContextMenu("Detach All")]
    public void DetachAll()
    {
        int count = moduleRoot.childCount;

        for (int i = count; i > 0; i--)
        {
            // Index 0 is always taken because each reparent removes that child and shifts the rest
            // down; the loop only counts.
            Transform child = moduleRoot.GetChild(0);
            child.SetParent(transform.parent);
        }
    }

    public void DestroyIfEmpty()
    {
        if (moduleRoot.childCount < 1) DestroyImmediate(gameObject);
    }
}
