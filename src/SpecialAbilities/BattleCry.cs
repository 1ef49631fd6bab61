/*
 * When triggered, plays its audio source and fires ProcController's perfect-parry explosion with
 * the value 30.
 */
using UnityEngine;

namespace SpecialAbilities
{
    public class BattleCry : SpecialAbility
    {
        public AudioSource AudioSource;
        
        protected override void OnTrigger()
        {
            AudioSource.Play();
            
            ProcController.PerfectParryExplosion(30);
        }
    }
}
