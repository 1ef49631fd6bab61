/*
 * Disables each LODGroup under the root so it stops switching levels, then deactivates the
 * GameObjects of every renderer in all LOD levels after the first.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
public class LODController
{
    public static void ProcessLODS(Transform root)
    {
        // Deactivate references for less detailed LOD levels
        foreach (var lodGroup in root.GetComponentsInChildren<LODGroup>())
        {
            lodGroup.enabled = false;

            var lods = lodGroup.GetLODs();
            for (int i = 0; i < lods.Length; i++)
            {
                var lod = lods[i];
                // Index 0 is the most detailed level and is left active.
                if (i < 1) continue;

                foreach (var renderer in lod.renderers)
                {
                    if (renderer) renderer.gameObject.SetActive(false);
                }
            }
        }
    }
}
