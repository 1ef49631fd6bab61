// Stand-in for the Unity engine: Transform, the parent/child hierarchy with local and world position, rotation and scale (real math).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }

    /// <summary>
    /// Unlike Unity's Transform, this stub has no Translate, TransformDirection, DetachChildren or
    /// localToWorldMatrix.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 localPositionValue = Vector3.zero;
        private Quaternion localRotationValue = Quaternion.identity;
        private Vector3 localScaleValue = Vector3.one;

        protected Transform()
        {
        }

        internal virtual void CopyFrom(Transform other)
        {
            localPositionValue = other.localPositionValue;
            localRotationValue = other.localRotationValue;
            localScaleValue = other.localScaleValue;
        }

        public bool hasChanged { get; set; } = true;

        private void Changed()
        {
            hasChanged = true;
        }

        // ---- Hierarchy ----

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTransform || ReferenceEquals(p, this))
            {
                return;
            }
            if (p != null && p.IsChildOf(this))
            {
                Debug.LogError("SetParent: cannot parent " + name + " to its own child " + p.name);
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObject.activeInHierarchy;

            SetParentRaw(p);

            if (worldPositionStays)
            {
                Vector3 parentScale = p != null ? p.lossyScale : Vector3.one;
                localScaleValue = new Vector3(Div(worldScale.x, parentScale.x), Div(worldScale.y, parentScale.y), Div(worldScale.z, parentScale.z));
                rotation = worldRotation;
                position = worldPosition;
            }
            Changed();
            if (wasActive || gameObject.activeInHierarchy)
            {
                Engine.SyncTree(gameObject);
            }
        }

        private static float Div(float a, float b) => b == 0f ? a : a / b;

        /// <summary>Relinks without touching local values or sending messages.</summary>
        internal void SetParentRaw(Transform p)
        {
            SceneData scene = root.gameObject.sceneData;
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            else
            {
                Engine.RemoveRoot(gameObject);
            }
            parentTransform = p;
            if (p != null)
            {
                p.children.Add(this);
                gameObject.sceneData = null;
            }
            else
            {
                Engine.PlaceRoot(gameObject, scene ?? Engine.TargetScene());
            }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null)
                {
                    t = t.parentTransform;
                }
                return t;
            }
        }

        public int childCount => children.Count;

        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list here, where Unity
        /// throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Enumerates a snapshot of the children, so reparenting or removing children inside a
        /// foreach still visits every original child; Unity's enumerator reads the live child list
        /// by index and can skip some.
        /// </summary>
        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

        public bool IsChildOf(Transform p)
        {
            for (Transform t = this; t != null; t = t.parentTransform)
            {
                if (ReferenceEquals(t, p))
                {
                    return true;
                }
            }
            return false;
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                {
                    continue;
                }
                Transform next = null;
                foreach (Transform child in t.children)
                {
                    if (!child.destroyed && child.name == part)
                    {
                        next = child;
                        break;
                    }
                }
                if (next == null)
                {
                    return null;
                }
                t = next;
            }
            return t;
        }

        private List<GameObject> SiblingRoots() => gameObject.sceneData?.roots;

        public int GetSiblingIndex()
        {
            if (parentTransform != null)
            {
                return parentTransform.children.IndexOf(this);
            }
            List<GameObject> roots = SiblingRoots();
            return roots == null ? 0 : roots.IndexOf(gameObject);
        }

        public void SetSiblingIndex(int index)
        {
            if (parentTransform != null)
            {
                List<Transform> list = parentTransform.children;
                list.Remove(this);
                list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
            }
            else
            {
                List<GameObject> roots = SiblingRoots();
                if (roots != null)
                {
                    roots.Remove(gameObject);
                    roots.Insert(Math.Max(0, Math.Min(index, roots.Count)), gameObject);
                }
            }
        }

        // ---- Local values ----

        public Vector3 localPosition
        {
            get => localPositionValue;
            set
            {
                localPositionValue = value;
                Changed();
            }
        }

        public Quaternion localRotation
        {
            get => localRotationValue;
            set
            {
                localRotationValue = Normalize(value);
                Changed();
            }
        }

        public Vector3 localScale
        {
            get => localScaleValue;
            set
            {
                localScaleValue = value;
                Changed();
            }
        }

        public Vector3 localEulerAngles
        {
            get => localRotationValue.eulerAngles;
            set => localRotation = Quaternion.Euler(value);
        }

        private static Quaternion Normalize(Quaternion q)
        {
            float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            if (m < 1e-12f)
            {
                return Quaternion.identity;
            }
            return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
        }

        // ---- World values ----

        public Vector3 position
        {
            get => parentTransform == null ? localPositionValue : parentTransform.TransformPoint(localPositionValue);
            set
            {
                localPositionValue = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
                Changed();
            }
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotationValue : parentTransform.rotation * localRotationValue;
            set
            {
                localRotationValue = Normalize(parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value);
                Changed();
            }
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 lossyScale
        {
            get => parentTransform == null ? localScaleValue : Vector3.Scale(parentTransform.lossyScale, localScaleValue);
        }

        public void SetLocalPositionAndRotation(Vector3 localPosition, Quaternion localRotation)
        {
            this.localPosition = localPosition;
            this.localRotation = localRotation;
        }

        public Vector3 forward
        {
            get => rotation * Vector3.forward;
            set => rotation = Quaternion.LookRotation(value);
        }

        public Vector3 right
        {
            get => rotation * Vector3.right;
            set => rotation = Quaternion.FromToRotation(Vector3.right, value);
        }

        public Vector3 up
        {
            get => rotation * Vector3.up;
            set => rotation = Quaternion.FromToRotation(Vector3.up, value);
        }

        // ---- Conversions ----

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 local = localRotationValue * Vector3.Scale(localScaleValue, p) + localPositionValue;
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 inParent = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
            Vector3 unrotated = Quaternion.Inverse(localRotationValue) * (inParent - localPositionValue);
            return new Vector3(Div(unrotated.x, localScaleValue.x), Div(unrotated.y, localScaleValue.y), Div(unrotated.z, localScaleValue.z));
        }

        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        public void Rotate(Vector3 axis, float angle) => Rotate(axis, angle, Space.Self);

        public void Rotate(Vector3 axis, float angle, Space relativeTo)
        {
            if (relativeTo == Space.Self)
            {
                localRotation = localRotationValue * Quaternion.AngleAxis(angle, axis);
            }
            else
            {
                rotation = Quaternion.AngleAxis(angle, axis) * rotation;
            }
        }

        public void LookAt(Transform target) => LookAt(target.position, Vector3.up);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp)
        {
            Vector3 d = worldPosition - position;
            if (d.x * d.x + d.y * d.y + d.z * d.z > 1e-12f)
            {
                rotation = Quaternion.LookRotation(d, worldUp);
            }
        }
    }
}
