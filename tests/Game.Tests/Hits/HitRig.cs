using System.Collections.Generic;
using HitDetection;
using UnityEngine;

namespace Tests.Hits
{
    /// <summary>
    /// Attackers and targets as their prefabs hold them, and the engine's collision step, which the
    /// stand-in does not generate.
    /// </summary>
    internal static class HitRig
    {
        /// <summary>
        /// A HitboxActivator (off, as its attack clip holds it until the swing) over one Hitbox
        /// child (kinematic body, box collider) at each given local position.
        /// </summary>
        public static HitboxActivator Attacker(string name, int damage, Transform parent = null, params Vector3[] hitboxPositions)
        {
            if (hitboxPositions.Length == 0)
            {
                hitboxPositions = new[] { Vector3.zero };
            }
            HitData hitData = HitData.Default;
            hitData.Damage = damage;
            GameObject root = Host.Build(name, go =>
            {
                var hitboxes = new Hitbox[hitboxPositions.Length];
                for (int i = 0; i < hitboxes.Length; i++)
                {
                    GameObject child = Host.Child(go, "Hitbox" + i, typeof(Rigidbody), typeof(BoxCollider));
                    child.transform.localPosition = hitboxPositions[i];
                    // The saved prefab holds the list the editor filled (its objects active then).
                    hitboxes[i] = Host.Add<Hitbox>(child, ("myColliders", new List<Collider> { child.GetComponent<BoxCollider>() }));
                }
                Host.Add<HitboxActivator>(go, ("hitboxes", hitboxes), ("hitData", hitData)).enabled = false;
            }, parent);
            return root.GetComponent<HitboxActivator>();
        }

        /// <summary>A Hurtbox over HitReceiver children (box collider, body), each registered by its OnValidate.</summary>
        public static Hurtbox Target(string name, Vector3 position, int receivers = 1, Transform parent = null)
        {
            GameObject root = Host.Build(name, go =>
            {
                go.AddComponent<Hurtbox>();
                for (int i = 0; i < receivers; i++)
                {
                    Host.Child(go, "Receiver" + i, typeof(BoxCollider), typeof(Rigidbody), typeof(HitReceiver));
                }
            }, parent);
            root.transform.position = position;
            return root.GetComponent<Hurtbox>();
        }

        /// <summary>
        /// The physics step's part for a moving hitbox: OnCollisionEnter to the hitbox's body for each
        /// live collider its live colliders overlap, unless the pair or their layers are ignored.
        /// </summary>
        public static void Sweep(Hitbox hitbox)
        {
            var contacts = new List<Collider>();
            foreach (Collider mine in hitbox.MyColliders)
            {
                if (!Live(mine))
                {
                    continue;
                }
                foreach (Collider other in Object.FindObjectsOfType<Collider>())
                {
                    if (!Live(other) || other.attachedRigidbody == mine.attachedRigidbody || contacts.Contains(other)
                        || Physics.GetIgnoreCollision(mine, other)
                        || Physics.GetIgnoreLayerCollision(mine.gameObject.layer, other.gameObject.layer)
                        || !mine.bounds.Intersects(other.bounds))
                    {
                        continue;
                    }
                    contacts.Add(other);
                    Vector3 point = other.ClosestPoint(mine.bounds.center);
                    hitbox.gameObject.SendMessage("OnCollisionEnter", new Collision(other, Vector3.zero, new ContactPoint(point, Vector3.up, mine, other)));
                }
            }
        }

        private static bool Live(Collider collider)
        {
            return collider && collider.enabled && !collider.isTrigger && collider.gameObject.activeInHierarchy;
        }
    }
}
