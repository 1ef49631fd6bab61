/*
 * Freezes an enemy for a time set by its freeze resistance. The static Freeze finds the enemy's
 * hit receiver from any hit transform, destroys every freeze already on it, spawns a new effect
 * and calls Initialize on it. Initialize freezes the receiver, scales the effect's TimedActivation
 * delay and listens for the enemy's death, which triggers the activation early. EndFreeze
 * unfreezes the receiver and destroys the effect three seconds later.
 */
using PlayerLogic;
using UnityEngine;

namespace EnemyLogic
{
    public class EnemyFreeze : MonoBehaviour
    {
        public TimedActivation TimedActivation;

        private EnemyHitReceiver EnemyHitReceiver { get; set; }
        
        public void Initialize(EnemyHitReceiver enemyHitReceiver)
        {
            EnemyHitReceiver = enemyHitReceiver;
            // Both multipliers scale the activation time. A freeze multiplier of 0.5 with a
            // ChainsOfIce value of 1.5 gives 0.75 times the original time.
            float resistMultiplier = enemyHitReceiver.FreezeMultiplier;
            if (Player.HasPermanentPerkType(PerkDataPermanent.PermanentPerkType.ChainsOfIce))
            {
                resistMultiplier *= Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.ChainsOfIce)
                    .SecondaryPercentValue;
            }
            TimedActivation.CurrentTimeToActivate *= resistMultiplier;
            enemyHitReceiver.Freeze(true);
            enemyHitReceiver.DeathEvent += OnEnemyDeath;
        }

        private void OnDestroy()
        {
            // Unsubscribes from death events, if the receiver still exists, so a destroyed effect
            // is not called back.
            if (EnemyHitReceiver)
            {
                EnemyHitReceiver.DeathEvent -= OnEnemyDeath;
            }
        }

        public void EndFreeze()
        {
            if (EnemyHitReceiver != null)
            {
                EnemyHitReceiver.Freeze(false);
            }

            // Moved into a container before the delayed destroy, which lasts 3 s.
            TempObjects.ParentToActiveContainer(transform);
            Destroy(gameObject, 3f);
            TimedActivation.enabled = false;
        }

        private void OnEnemyDeath(EnemyHitReceiver enemyHitReceiver)
        {
            TimedActivation.TriggerActivation();
        }

        public static void Freeze(Transform other, EffectsPlayer effectsPlayer)
        {
            EnemyHitReceiver enemyHitReceiver = other.GetComponentInParent<EnemyHitReceiver>();
            // Returns without doing anything for a missing or dead receiver, or a freeze
            // multiplier of zero or less.
            if (enemyHitReceiver == null || enemyHitReceiver.IsDead || enemyHitReceiver.FreezeMultiplier <= 0f)
            {
                return;
            }

            // Existing freezes are destroyed first, so an enemy carries only the newest effect and
            // its timer.
            EnemyFreeze[] enemyFreezes = enemyHitReceiver.GetComponentsInChildren<EnemyFreeze>();
            foreach (EnemyFreeze enemyFreeze in enemyFreezes)
            {
                Destroy(enemyFreeze.gameObject);
            }

            Transform enemyTransform = enemyHitReceiver.transform;
            GameObject enemyFreezeObject = effectsPlayer.PlayEffect(enemyTransform.position, enemyTransform).gameObject;
            if (enemyFreezeObject.TryGetComponent(out EnemyFreeze enemyFreezeComponent))
            {
                enemyFreezeComponent.Initialize(enemyHitReceiver);
            }
        }
    }
}
