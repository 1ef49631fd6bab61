using EnemyLogic;
using EnemyLogic.Attributes;
using UnityEngine;

namespace EnemyAttributes
{
    /// <summary>
    /// On death the enemy splits into smaller, weaker copies of its kind.
    /// </summary>
    public class EnemyAttributeSplit : EnemyAttribute
    {
        public int SplitCount = 2;
        public float SplitHealthScale = 0.5f;
        public float SplitTransformScale = 0.75f;
        public float SplitDistance = 0.15f;

        public void ShowSplitEnemies(EnemyBehaviour source, EnemyBehaviour prefab)
        {
            if (!source || !prefab)
            {
                return;
            }

            Transform sourceTransform = source.transform;
            for (int i = 0; i < SplitCount; i++)
            {
                // Spread evenly around the dead enemy, e.g. two copies at its left and right.
                float angle = 360f * i / Mathf.Max(1, SplitCount);
                Vector3 offset = Quaternion.Euler(0f, angle, 0f) * sourceTransform.right * SplitDistance;
                Vector3 position = sourceTransform.position + offset;
                if (LayerUtility.GetFloorTrackingHit(position, out RaycastHit hit))
                {
                    position = hit.point;
                }

                EnemyBehaviour copy = Instantiate(prefab, position, sourceTransform.rotation, TempObjects.ActiveParent);
                // Minions can never be elite, so copies never split again.
                copy.Initialize(EnemyType.Minion, false, SplitHealthScale, SplitTransformScale);
            }
        }
    }
}
