/*
 * Damages the player on a fixed tick while a poison receiver stays inside, and keeps the poison
 * direction indicator pointing at this trigger each frame. Leaving resets the tick timer, so
 * re-entering waits a full tick.
 */
using HitDetection;
using PlayerLogic;
using UI;
using UnityEngine;

namespace StatusLogic
{
    public class StatusTriggerPoison : StatusTrigger<StatusReceiverPoison>
    {
        public const string DamageSourceName = "Poison Cloud";

        [SerializeField] 
        private int tickDamage = 1; // damage per tick
        [SerializeField] 
        private float tickTime = 0.25f; // tick time in seconds

        private float currentTime;

        public override void ApplyStatus(StatusReceiverPoison statusReceiverPoison)
        {
            DirectionalIndicatorUI.AddPoisonIndicator(gameObject, transform.position);

            currentTime += Time.deltaTime;

            if (currentTime < tickTime)
            {
                return;
            }

            float escapeArtistDamageMod = Player.HasPerkType(PerkDataEquip.EquipPerkType.EscapeArtist) ? 0.5f : 1f;
            // Example: tickDamage 1, an enemy multiplier of 1.5 and the EscapeArtist perk give 1 ×
            // 1.5 × 0.5 = 0.75, rounded up to 1.
            int finalTickDamage = Mathf.CeilToInt(tickDamage * MathFormulas.EnemyDamageMultiplier * escapeArtistDamageMod);
            
            // avoids rounding issues since healthRatio is float based
            Player.TakeDamage(new HitData {Damage = finalTickDamage, HealthRatioMinMax = new Vector2(0.01f, 0.05f), SourceName = DamageSourceName, 
                Unblockable = true, HitDirection = Player.Transform.position - transform.position, Force = 0.1f, Stun = 0.1f});
                        
            currentTime = 0;
        }
        
        protected override void DoOnTriggerExit(Collider other)
        {
            currentTime = 0;
        }
    }
}
