/*
 * Keeps a static list of enabled containers so that objects can be parented to the most recently
 * enabled one. Disabling a container removes it from the list and, unless cleanOnDisable is off,
 * destroys its children.
 */
using System.Collections.Generic;
using UnityEngine;

public class TempObjects : MonoBehaviour
{
    [SerializeField] private bool cleanOnDisable = true;
    
    private LooseParent looseParent;
    
    private static List<TempObjects> allTempObjects = new List<TempObjects>();
    
    public static Transform ActiveParent
    {
        get
        {
            if(allTempObjects.Count < 1) { Debug.LogWarning("No active parent for container!"); return null; }
            var tempObjects = allTempObjects;
            // The last entry wins: with containers A then B enabled, B is returned until B is
            // disabled.
            return tempObjects[^1].transform;
        }
    }

    private void Awake()
    {
        looseParent = gameObject.AddComponent<LooseParent>();
    }

    private void OnEnable()
    {
        allTempObjects.Add(this);
    }
    
    private void OnDisable()
    {
        allTempObjects.Remove(this);
        if(cleanOnDisable)
            CleanUp();
    }
    
    public static void ParentToActiveContainer(Transform transformToParent)
    {
        // A null ActiveParent makes SetParent move the object to the scene root.
        if(transformToParent)
            transformToParent.SetParent(ActiveParent);
    }
    
    public void CleanUp()
    {
        foreach (Transform child in transform)
        {
            // Destroy takes effect at the end of the frame, so this loop over children is not
            // disturbed.
            Destroy(child.gameObject);
        }
        
        looseParent.DestroyChildren();
    }
}
