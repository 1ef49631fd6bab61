/*
 * Holds a spawn point's floor plate, rewards and traps objects; AnyActivated is true when the
 * rewards or traps object exists and is active in the hierarchy, and the floor plate does not
 * count.
 */
using UnityEngine;

public class DynamicSpawn : MonoBehaviour
{
    public GameObject FloorPlate => floorPlate;
    public GameObject Rewards => rewards;
    public GameObject Traps => traps;

    [SerializeField] private GameObject floorPlate;
    [SerializeField] private GameObject rewards;
    [SerializeField] private GameObject traps;

    public bool AnyActivated()
    {
        bool ObjectActivated(GameObject objectToCheck)
        {
            return objectToCheck != null && objectToCheck.activeInHierarchy;
        }
        return ObjectActivated(rewards) || ObjectActivated(traps);
    }
}
