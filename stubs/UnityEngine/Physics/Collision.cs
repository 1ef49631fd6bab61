// Stand-in for the Unity engine: Collision and ContactPoint, the arguments of OnCollisionEnter; the stand-in makes no contacts itself, a host may build one.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct ContactPoint
    {
        /// <summary>Stand-in only: a contact at a point.</summary>
        public ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider, float separation = 0f)
        {
            this.point = point;
            this.normal = normal;
            this.thisCollider = thisCollider;
            this.otherCollider = otherCollider;
            this.separation = separation;
        }

        public Vector3 point { get; }
        public Vector3 normal { get; }
        public Collider thisCollider { get; }
        public Collider otherCollider { get; }
        public float separation { get; }
    }

    public class Collision
    {
        private readonly ContactPoint[] contactPoints;

        public Collision()
        {
            contactPoints = new ContactPoint[0];
        }

        /// <summary>Stand-in only: the collision as seen by the object hit by <paramref name="collider"/>.</summary>
        public Collision(Collider collider, Vector3 relativeVelocity, params ContactPoint[] contacts)
        {
            this.collider = collider;
            this.relativeVelocity = relativeVelocity;
            // A null contacts array counts as no contacts here; in Unity only the engine builds a
            // Collision and fills its contacts from the physics step.
            contactPoints = contacts ?? new ContactPoint[0];
        }

        public Collider collider { get; }
        public Vector3 relativeVelocity { get; }
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
        public Transform transform => rigidbody != null ? rigidbody.transform : collider != null ? collider.transform : null;
        public GameObject gameObject => transform != null ? transform.gameObject : null;
        public int contactCount => contactPoints.Length;

        public ContactPoint GetContact(int index)
        {
            if (index < 0 || index >= contactPoints.Length)
            {
                throw new System.ArgumentOutOfRangeException(nameof(index));
            }
            return contactPoints[index];
        }

        public int GetContacts(ContactPoint[] contacts)
        {
            int n = System.Math.Min(contacts.Length, contactPoints.Length);
            System.Array.Copy(contactPoints, contacts, n);
            return n;
        }

        public int GetContacts(List<ContactPoint> contacts)
        {
            contacts.Clear();
            contacts.AddRange(contactPoints);
            return contactPoints.Length;
        }
    }
}
