/*
 * Schedules its particle system to stop emitting disableTime seconds after Awake, and cancels that
 * pending action if the object is destroyed first while a game session exists.
 */
using UnityEngine;


[RequireComponent(typeof(ParticleSystem))]
public class DisableEffect : MonoBehaviour
{

    [SerializeField] private float disableTime = 5f;
    
    private ParticleSystem particleEffects;
    private void Awake()
    {
        particleEffects = GetComponent<ParticleSystem>();
        
        DelayedActionController.StartAction(() => {
            DisableTheEffect();
        }, disableTime, this);
    }
    
    private void OnDestroy()
    {
        if(GameSession.Exists)
            DelayedActionController.StopOwnerActions(this);
    }
    
    void DisableTheEffect()
    {
        particleEffects.Stop();
    }
}
