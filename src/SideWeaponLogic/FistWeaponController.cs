/*
 * Controls the fist sub-weapon and chooses between claw and caestus data by the equipped
 * SubEquipmentType. Equipping and unequipping toggle that data's objects, and the static helpers
 * report its damage and switch its left and right extension colliders. For any other equipment
 * type no data is chosen, so damage reads 0 and the other calls do nothing.
 */
using System;
using static Equipment;
using UnityEngine;

namespace SideWeaponLogic
{
    public class FistWeaponController : SubWeaponController<FistWeaponController>
    {
        [SerializeField]
        private FistWeaponData clawsWeaponData;

        [SerializeField]
        private FistWeaponData caestusWeaponData;

        private FistWeaponData ActiveFistWeaponData
        {
            get
            {
                // SubEquipmentType is set only on equip, so after unequipping this still returns
                // the data that was last equipped, which ProcessUnequip relies on.
                switch (SubEquipmentType)
                {
                    case SubEquipmentType.Claws:
                        return clawsWeaponData;
                    case SubEquipmentType.Caestus:
                        return caestusWeaponData;
                    default:
                        return null;
                }
            }
        }

        public static int GetActiveWeaponDamage()
        {
            if (!Instance || Instance.ActiveFistWeaponData == null)
            {
                return 0;
            }

            return Instance.ActiveFistWeaponData.Damage;
        }

        public static void EnableLeftFistExtensionCollider(bool enable)
        {
            if (Instance && Instance.ActiveFistWeaponData != null)
            {
                // A collider turns on only when it is asked to and the weapon is equipped; a
                // request to disable always goes through.
                Instance.ActiveFistWeaponData.LeftExtensionCollider.enabled = enable && Equipped;
            }
        }

        public static void EnableRightFistExtensionCollider(bool enable)
        {
            if (Instance && Instance.ActiveFistWeaponData != null)
            {
                Instance.ActiveFistWeaponData.RightExtensionCollider.enabled = enable && Equipped;
            }
        }

        protected override void ProcessEquip()
        {
            ActiveFistWeaponData?.Equip();
        }

        protected override void ProcessUnequip()
        {
            ActiveFistWeaponData?.UnEquip();
        }
    }

    /// <summary>
    /// Serialized per-weapon set of objects, extension colliders and damage.
    /// </summary>
    [Serializable]
    public class FistWeaponData
    {
        public GameObject[] GameObjects;
        public Collider LeftExtensionCollider;
        public Collider RightExtensionCollider;
        public int Damage;

        public void Equip()
        {
            foreach (GameObject go in GameObjects)
            {
                go.SetActive(true);
            }
        }

        public void UnEquip()
        {
            foreach (GameObject go in GameObjects)
            {
                go.SetActive(false);
            }

            // Both colliders are turned off as well, so none stays live after unequipping.
            LeftExtensionCollider.enabled = false;
            RightExtensionCollider.enabled = false;
        }
    }
}
