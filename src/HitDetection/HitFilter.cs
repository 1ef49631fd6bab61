using UnityEngine;

namespace HitDetection
{
    /// <summary>
    /// Stops a character's own hitboxes from hitting its own hurtboxes.
    /// </summary>
    public class HitFilter : MonoBehaviour
    {
        //Lists of owned hitboxes and hurtboxes that are ignored during collision
        [SerializeField] private Hitbox[] hitboxes;
        [SerializeField] private Hurtbox[] hurtboxes;

        private void OnValidate()
        {
            // Includes inactive children so boxes enabled later are still filtered.
            hitboxes  = GetComponentsInChildren<Hitbox>(true);
            hurtboxes = GetComponentsInChildren<Hurtbox>(true);
        }

        private void Awake()
        {
            //Set all pairs of colliders belonging to owned objects to ignore collisions
            foreach (Hitbox hitbox in hitboxes)
            {
                foreach (Hurtbox hurtbox in hurtboxes)
                {
                    // Run in Awake, before any hitbox can activate, so no self-collision is ever
                    // reported.
                    hitbox.IgnoreCollisions(hurtbox.MyColliders, true);
                }
            }
        }

    }

}
