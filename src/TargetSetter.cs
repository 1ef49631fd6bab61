/*
 * Exposes an inspector-set transform that TargetReceiver uses instead of this object.
 */
using UnityEngine;

public class TargetSetter : MonoBehaviour
{
    [SerializeField] private Transform target;
    
    public Transform Target { get { return target; } }
}
