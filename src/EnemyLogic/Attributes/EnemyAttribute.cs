using UnityEngine;

namespace EnemyLogic.Attributes
{
    /// <summary>
    /// An elite enemy's attribute, kept as a prefab in EnemyAttributeData. The enemy gets its own
    /// instance as a child, which tracks the share of health the enemy has lost.
    /// </summary>
    public abstract class EnemyAttribute : MonoBehaviour
    {
        [SerializeField] private Color outlineColor = Color.red;

        public Color OutlineColor => outlineColor;
        /// <summary>
        /// Sum of the health ratios of the hits taken, e.g. two hits of 0.25 give 0.5.
        /// </summary>
        protected float DamageRatio { get; set; }

        public EnemyAttribute GetInstance(Transform parent)
        {
            EnemyAttribute instance = Instantiate(this, parent);
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localRotation = Quaternion.identity;
            return instance;
        }

        public void IncrementDamageRatio(float ratio)
        {
            DamageRatio += ratio;
        }

        /// <summary>
        /// Runs when the enemy dies.
        /// </summary>
        public virtual void CleanUp()
        {
        }

        public static T GetAttributeType<T>(EnemyAttribute attribute) where T : EnemyAttribute
        {
            return attribute as T;
        }
    }
}
