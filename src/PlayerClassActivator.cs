/*
 * In Awake, if Global exists and the current class is in PlayerClassTypes, it turns on and off the
 * listed objects. Otherwise it changes nothing.
 */
using System.Linq;
using UnityEngine;

public class PlayerClassActivator : MonoBehaviour
{
    public PlayerClassData.PlayerClassType[] PlayerClassTypes;
    public GameObject[] GameObjectsToActivate;
    public GameObject[] GameObjectsToDeactivate;

    void Awake()
    {
        if (!Global.Exists)
            return;
        
        if (!PlayerClassTypes.Any(p => p == Global.PlayerClass.MyType))
            return;

        foreach (GameObject g in GameObjectsToActivate)
        {
            g.SetActive(true);
        }
        
        foreach (GameObject g in GameObjectsToDeactivate)
        {
            g.SetActive(false);
        }
    }
}
