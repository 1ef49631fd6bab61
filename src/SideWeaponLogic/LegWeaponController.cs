/*
 * Controls the leg sub-weapon: equipping shows the guillotine object, and unequipping hides it and
 * disables the leg extension collider.
 */
using UnityEngine;

namespace SideWeaponLogic
{
    public class LegWeaponController : SubWeaponController<LegWeaponController>
    {
        [SerializeField]
        private Collider legExtensionCollider;

        [SerializeField]
        private GameObject guillotineGameObject;

        public static void EnableLegExtensionCollider(bool enable)
        {
            if (Instance)
            {
                Instance.legExtensionCollider.enabled = enable && Equipped;
            }
        }

        protected override void ProcessEquip()
        {
            guillotineGameObject.SetActive(true);
        }

        protected override void ProcessUnequip()
        {
            guillotineGameObject.SetActive(false);
            // DoUnequip has already cleared equipped, so this call always turns the collider off.
            EnableLegExtensionCollider(false);
        }
    }
}
