/*
 * When triggered, adds 35 to the combo indicator's ability bonus and plays the assigned audio
 * source.
 */
using UI;
using UnityEngine;

namespace SpecialAbilities
{
    public class Awaken : SpecialAbility
    {
        public AudioSource AudioSource;
        
        protected override void OnTrigger()
        {
            ComboIndicator.AddAbilityBonus(35);
            
            AudioSource.Play();
        }
    }
}
