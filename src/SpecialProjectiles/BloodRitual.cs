/*
 * Wraps a StatusTriggerSlowBloodRitual sphere as a projectile. Ready sizes and clears the sphere,
 * then moves its root under the player's persistent spell parent so enemies entering it get
 * snared. Activate explodes on every snared enemy with one crit roll and resets the sphere.
 * Deactivate puts the root back under this object with its starting pose, and the ready flag keeps
 * Ready and Deactivate from repeating.
 */
using HitDetection;
using PlayerLogic;
using StatusLogic;
using UnityEngine;
using Utility.Attribute;

namespace SpecialProjectiles
{
    public class BloodRitual : ProjectileBase
    {
        [SerializeField]
        [GetComponent(SearchMode.Parent)]
        private ProjectileWeapon projectileWeapon;
        [SerializeField]
        [GetComponent(SearchMode.Children)]
        public StatusTriggerSlowBloodRitual statusTriggerSlow;
        [SerializeField] 
        private Transform rootTransform;

        private Transform initialRoot;
        private Vector3 initialLocalPos;
        private Quaternion initialLocalRot;
        private bool ready;

        private void Awake()
        {
            // initialRoot is this object's own transform; Deactivate reparents rootTransform back
            // to it.
            initialRoot = transform;
            initialLocalPos = rootTransform.localPosition;
            initialLocalRot = rootTransform.localRotation;
            
            rootTransform.gameObject.SetActive(false);
        }

        public override void Activate(Transform originTransform, float range, float damageMultiplier, DurabilityStats durabilityStats)
        {
            bool isCritical = PlayerStats.RollAndProcessCrit(ref damageMultiplier);
            // CleanUp right after the explosion stops all snare effects and releases every slowed
            // receiver, so the next activation only hits enemies that enter the sphere after this
            // one.
            statusTriggerSlow.Explode(GetHitDataWithPlayerModifiers(damageMultiplier, isCritical, false));
            statusTriggerSlow.CleanUp();
        }
        
        public override void Deactivate()
        {
            if (!ready)
                return;
            
            rootTransform.gameObject.SetActive(false);
            
            // worldPositionStays is true, but the local pose is overwritten right after with the
            // values saved in Awake.
            rootTransform.SetParent(initialRoot, true);
            rootTransform.localPosition = initialLocalPos;
            rootTransform.localRotation = initialLocalRot;

            ready = false;
        }

        public override void Ready()
        {
            if (ready)
                return;
            
            // pass through slow trigger sphere (blood ritual)
            
            DurabilityStats weaponDurabilityStats = projectileWeapon.WeaponPickUp.DurabilityStats;
            // Initialize stores the weapon's durability stats on every call, while the sphere
            // radius is taken from the range only the first time.
            statusTriggerSlow.Initialize(weaponDurabilityStats, projectileWeapon.Range);
            statusTriggerSlow.Refresh();
            
            rootTransform.gameObject.SetActive(true);
            rootTransform.SetParent(Player.PersistentSpellParent, true);
            
            // Places the sphere 0.15 back along the parent's local z axis.
            rootTransform.localPosition = new Vector3(0, 0f, -0.15f);
            rootTransform.localRotation = Quaternion.identity;
            
            ready = true;
        }

        public override void CleanUp()
        {
            Destroy(rootTransform.gameObject);
            Destroy(gameObject);
        }
    }
}
