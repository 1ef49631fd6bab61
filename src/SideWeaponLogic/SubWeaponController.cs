/*
 * Generic singleton base for sub-weapons. Static Equip and Unequip forward to the one instance,
 * whose equipped flag turns repeated calls into no-ops before the subclass hooks run.
 */
using static Equipment;
using UnityEngine;

namespace SideWeaponLogic
{
    public abstract class SubWeaponController<T> : ProtectedSingletonBehavior<T> where T : SubWeaponController<T>
    {
        [SerializeField]
        protected SfxGroup hitSfx;

        private bool equipped;

        protected abstract void ProcessEquip();
        protected abstract void ProcessUnequip();

        protected SubEquipmentType SubEquipmentType { get; private set; }

        public static bool Equipped => Instance && Instance.equipped;

        public static void Equip(SubEquipmentType subEquipmentType)
        {
            if (Instance)
            {
                Instance.DoEquip(subEquipmentType);
            }
        }

        protected virtual void DoEquip(SubEquipmentType newSubEquipmentType)
        {
            // While equipped, a second Equip is ignored even with a different type; Unequip must
            // come first.
            if (equipped)
            {
                return;
            }

            // The flag and type are set before ProcessEquip, so the hook and Equipped already see
            // the new state.
            equipped = true;
            SubEquipmentType = newSubEquipmentType;
            ProcessEquip();
        }

        public static void Unequip()
        {
            if (Instance)
            {
                Instance.DoUnequip();
            }
        }

        private void DoUnequip()
        {
            if (!equipped)
            {
                return;
            }

            equipped = false;
            ProcessUnequip();
        }

        public static void PlayHitSfx(Vector3 pos)
        {
            if (Instance)
            {
                Instance.hitSfx.Play(pos);
            }
        }
    }
}
