/*
 * When triggered, plays its sound and has PlayerWeaponController cast all spells.
 */
using PlayerLogic;
using UnityEngine;

namespace SpecialAbilities
{
    public class Dualcast : SpecialAbility
    {
        public AudioSource AudioSource;

        protected override void OnTrigger()
        {
            AudioSource.Play();
            PlayerWeaponController.CastAllSpells();
        }
    }
}
