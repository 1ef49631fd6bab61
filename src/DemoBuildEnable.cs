/*
 * Deactivates its GameObject in Awake when Enable is set and activates it otherwise.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class DemoBuildEnable : MonoBehaviour
{
    public bool Enable;
    
    private void Awake()
    {
        gameObject.SetActive(!Enable);
    }
}
