/*
 * When the event fires, sets myGameObject active or inactive according to the activate flag.
 */
using UnityEngine;

public class ActivateGameObject : EventBehaviour
{
    [SerializeField]
    private GameObject myGameObject;
    [SerializeField]
    private bool activate;

    protected override void TriggerEvent()
    {
        myGameObject.SetActive(activate);
    }
}
