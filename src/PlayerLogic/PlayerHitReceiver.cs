/*
 * Turns incoming hits into player damage in two stages: OnProcessHit computes the final damage and
 * blocked state, and ConfirmHit applies them. For physical hits, hurtbox events drive both stages.
 * TakeDamage runs both stages back to back on one reused args object for direct damage. Processing
 * asks PlayerGuard about blocks and PlayerHealth for ratio conversions. Confirmation applies
 * knockback, health loss, death or the CheatDeath save, equipment wear and a short stun with a
 * tilt and blur. Once Die runs, the hurtbox subscriptions are removed and later hits are ignored.
 */
using System;
using System.Collections;
using Colorful;
using UnityEngine;
using static PlayerActionLogic.PlayerActionController;
using Random = UnityEngine.Random;
using Utility.Attribute;

namespace PlayerLogic
{
    public class PlayerHitReceiver : MonoBehaviour
    {
        [GetComponent(SearchMode.Self), SerializeField] private HitDetection.Hurtbox hurtbox;
        [GetComponent(SearchMode.Self), SerializeField] private PlayerMovementController playerMovementController;
        [GetComponent(SearchMode.Children), SerializeField] private DirectionalBlur directionalBlur;
        [SerializeField] private SfxGroup gruntSfx;

        /// <summary>
        /// Starts with an empty handler; Die raises it once with the name of the killing source.
        /// </summary>
        public event Action<string> DeathEvent = _ => { };

        private PlayerHealth PlayerHealth { get; set; }
        private PlayerGuard PlayerGuard { get; set; }

        /// <summary>
        /// Set by Die; ConfirmHit ignores every hit after that.
        /// </summary>
        private bool isDead;
        /// <summary>
        /// CheatDeath can save the player again only after more than 30 s have passed since this
        /// time.
        /// </summary>
        private float cheatDeathTimestamp;
        /// <summary>
        /// Limits stuns to one start per 0.1 s.
        /// </summary>
        private float stunTimestamp;

        private Coroutine stunCoroutine;
        /// <summary>
        /// Root rotation captured in Awake; stuns tilt away from it and return to it.
        /// </summary>
        private Quaternion initialRootRotation;

        /// <summary>
        /// Reused by TakeDamage. Only its HitData is assigned, so blocks on this path use the
        /// player's position and skip the attack-warning parry check.
        /// </summary>
        private readonly HitDetection.ProcessHitDataEventArgs takeDamageArgs = new HitDetection.ProcessHitDataEventArgs();

        private void Awake()
        {
            initialRootRotation = playerMovementController.GetRootRotation();
        }

        private void OnDestroy()
        {
            UnsubscribeEvents();
        }

        public void Initialize(PlayerHealth playerHealth, PlayerGuard playerGuard)
        {
            PlayerHealth = playerHealth;
            PlayerGuard = playerGuard;
            // Because the subscription happens here rather than in Awake, no hits are received
            // until Initialize supplies health and guard.
            hurtbox.ConfirmHitEvent += OnConfirmHit;
            hurtbox.ProcessHitDataEvent += OnProcessHit;
        }

        public int TakeDamage(HitDetection.HitData hitData)
        {
            takeDamageArgs.HitData = hitData;
            OnProcessHit(takeDamageArgs);
            ConfirmHit(takeDamageArgs.HitData);
            // Returns the damage after all reductions, which is 0 when the hit is blocked or the
            // player is invulnerable.
            return takeDamageArgs.HitData.Damage;
        }

        private void UnsubscribeEvents()
        {
            hurtbox.ConfirmHitEvent -= OnConfirmHit;
            hurtbox.ProcessHitDataEvent -= OnProcessHit;
        }

        private void OnProcessHit(HitDetection.ProcessHitDataEventArgs args)
        {
            float damageReduction = 1f;
            var data = args.HitData;
            float totalDamage = data.Damage;
            var point = args.Hitbox ? args.Hitbox.transform.position : transform.position;

            // Block's out ratio becomes both a damage multiplier here and the durability scale
            // that ConfirmHit uses later.
            data.Blocked = PlayerGuard.Block(args, point, out float guardDamageRatio);
            data.DurabilityRatio = guardDamageRatio;
            damageReduction *= guardDamageRatio;
            // The multipliers stack: damage 20, an unblocked ratio of 1, a defense factor of 0.8
            // and an EnemyCrit roll give 20 × 0.8 × 1.5 = 24.
            float defenseReduction = MathFormulas.GetDamageReduction(Player.PlayerStats.DefenseTotal);
            damageReduction *= defenseReduction;

            switch (data.Source)
            {
                case HitDetection.HitSource.Enemy:
                    if (Player.HasChallengeOrb(ChallengeOrbs.ChallengeOrbData.ChallengeType.EnemyCrit))
                    {
                        int percent = Player.GetChallengeOrbData(ChallengeOrbs.ChallengeOrbData.ChallengeType.EnemyCrit).Value;

                        // The crit applies when the roll falls below the orb's value.
                        if (PlayerStats.OneToHundred < percent)
                        {
                            damageReduction *= 1.5f;
                        }
                    }

                    break;

                case HitDetection.HitSource.Trap:
                    if (Player.HasPerkType(PerkDataEquip.EquipPerkType.EscapeArtist))
                    {
                        damageReduction *= 0.5f;
                    }

                    break;
            }

            // Invulnerability zeroes the damage and counts the hit as blocked, which later also
            // skips wear and strong stuns.
            if (Player.Invulnerable)
            {
                data.Blocked = true;
                damageReduction = 0f;
            }

            totalDamage *= damageReduction;

            if (totalDamage > 0f)
            {
                // ManaShield halves any remaining damage and costs perk durability only when there
                // is damage to halve.
                if (Player.HasPerkType(PerkDataEquip.EquipPerkType.ManaShield))
                {
                    totalDamage *= 0.5f;
                    Player.PlayerInventory.PerkUseDurability(PerkDataEquip.EquipPerkType.ManaShield, 2f);
                }
            }

            if (totalDamage > 0f)
            {
                // A positive upper bound turns on clamping damage to a fraction of max health,
                // with both bounds scaled by a round multiplier held between 1 and 3. Example: max
                // health 100, 3 damage, bounds (0.05, 0.2) and a multiplier of 2 give bounds (0.1,
                // 0.4); 0.03 clamps up to 0.1, so the hit deals 10.
                if (data.HealthRatioMinMax.y > 0f)
                {
                    float subHealthMultiplier = MathFormulas.StandardLevelMultiplier(Global.SessionProgressData.CurrentRound - 1);
                    subHealthMultiplier = Mathf.Clamp(subHealthMultiplier, 1f, 3f);
                    data.HealthRatioMinMax *= subHealthMultiplier;

                    float damageHealthRatio = PlayerHealth.GetDamageHealthRatio(totalDamage);
                    damageHealthRatio = Mathf.Clamp(damageHealthRatio, data.HealthRatioMinMax.x, data.HealthRatioMinMax.y);

                    if (Global.PlayerClass.MyType == PlayerClassData.PlayerClassType.Hoarder)
                    {
                        // Hoarders also lose that fraction of their Essence, rounded down: 0.1 of
                        // 500 removes 50.
                        Player.PlayerInventory.AddEssence(-Mathf.FloorToInt(PlayerInventory.Essence * damageHealthRatio));
                    }

                    totalDamage = PlayerHealth.GetHealthRatioDamage(damageHealthRatio);                    
                }
            }

            // Rounded up, so any fraction of a point still costs a whole point of health.
            data.Damage = Mathf.CeilToInt(totalDamage);
            // Written back so that the hurtbox or TakeDamage sees the new values.
            args.HitData = data;
        }

        private void OnConfirmHit(Collision hitboxCollision, HitDetection.Hitbox hitbox, HitDetection.HitData hitData)
        {
            // With IcyVeins, a blocked hit freezes the attacker when it has an enemy hit receiver.
            if (hitData.Blocked)
            {
                if (Player.HasPerkType(PerkDataEquip.EquipPerkType.IcyVeins))
                {
                    var enemyHitReceiver = hitbox.transform.GetComponentInParent<EnemyLogic.EnemyHitReceiver>();

                    if (enemyHitReceiver)
                    {
                        ProcController.FreezeProc(enemyHitReceiver.transform, true);
                    }
                }
            }
            else
            {
                if (Player.HasPerkType(PerkDataEquip.EquipPerkType.Thorns))
                {
                    // Thorns kills Normal and Minion attackers, or one that has no EnemyBehaviour.
                    // Durability and sound are spent only when something was killed.
                    bool removed = false;
                    var enemyHitReceiver = hitbox.transform.GetComponentInParent<EnemyLogic.EnemyHitReceiver>();

                    if (enemyHitReceiver)
                    {
                        var enemyBehaviour = enemyHitReceiver.GetComponentInParent<EnemyLogic.EnemyBehaviour>();

                        if (enemyBehaviour)
                        {
                            switch (enemyBehaviour.EnemyType)
                            {
                                case EnemyLogic.EnemyType.Normal:
                                case EnemyLogic.EnemyType.Minion:
                                    enemyBehaviour.Die();
                                    removed = true;
                                    break;
                            }
                        }
                        else
                        {
                            enemyHitReceiver.Die();
                            removed = true;
                        }
                    }

                    if (removed)
                    {
                        Player.PlayerInventory.PerkUseDurability(PerkDataEquip.EquipPerkType.Thorns, 2f);
                        SoundBridge.Hooks.DismembermentSfx.Play(transform.position);
                    }
                }
            }

            ConfirmHit(hitData);
        }

        private void ConfirmHit(HitDetection.HitData hitData)
        {
            if (isDead)
            {
                return;
            }

            // Instant kills from traps fall through to normal damage handling.
            if (hitData.InstantKill && hitData.Source != HitDetection.HitSource.Trap)
            {
                Die(hitData.SourceName);
                return;
            }

            if (hitData.Knockback > 1f)
            {
                // Knockback 8 moves the player 8 × 0.25 = 2 along the hit direction, or 0.5 when
                // the hit was blocked.
                float ratio = hitData.Blocked ? 0.25f : 1f;
                PlayerMovementController.Knockback(hitData.HitDirection.normalized * hitData.Knockback * ratio * 0.25f);
            }

            int damage = hitData.Damage;

            // Zero-damage hits still get knockback but skip health loss, stun and wear.
            if (damage < 1)
            {
                return;
            }

            // In the graveyard, health is untouched, but the perks, quests and stuns below still
            // react.
            if (!GraveyardController.Active)
            {
                PlayerHealth.TakeDamage(damage);
            }

            if (Player.HasPerkType(PerkDataEquip.EquipPerkType.IndomitableSpirit))
            {
                Player.MakeInvincible(0.5f);
            }

            if (Quests.QuestController.ActiveQuestObjective == Quests.QuestObjectiveData.QuestObjectiveType.NoDamage)
            {
                Quests.QuestController.EndQuest(false);
            }

            if (PlayerHealth.HealthDepleted)
            {
                // CheatDeath leaves the player at 1 health with a second of invincibility, then
                // waits 30 s before it can save again.
                if (Player.HasPerkType(PerkDataEquip.EquipPerkType.CheatDeath) && Time.time - cheatDeathTimestamp > 30f)
                {
                    PlayerHealth.SetHealth(1);
                    Player.PlayerInventory.PerkUseDurability(PerkDataEquip.EquipPerkType.CheatDeath, 10f);
                    Player.MakeInvincible(1f);
                    cheatDeathTimestamp = Time.time;
                }
                else
                {
                    Die(hitData.SourceName);
                }

                return; // Don't accumulate durability damage or knockback if we died
            }

            if (hitData.HitDirection != Vector3.zero)
            {
                // Placed at the player's position, offset against the hit direction.
                Vector3 point = transform.position - hitData.HitDirection;
                UI.DirectionalIndicatorUI.AddDamageIndicator(null, point);
            }

            // Wear follows the guard ratio. A Force 3 hit that broke guard at ratio 0.5 wears each
            // item in Equipment by 1.5 before the CrushingBlows bonus.
            if (hitData.Force > 0.1f && !hitData.Blocked)
            {
                float durabilityInput = hitData.Force * hitData.DurabilityRatio;

                if (Player.HasChallengeOrb(ChallengeOrbs.ChallengeOrbData.ChallengeType.CrushingBlows))
                {
                    int value = Player.GetChallengeOrbData(ChallengeOrbs.ChallengeOrbData.ChallengeType.CrushingBlows).Value;
                    durabilityInput *= MathFormulas.AdditivePercentMultiplier(value);
                }

                for (int i = Player.PlayerInventory.Equipment.Count - 1; i >= 0; i--)
                {
                    Player.PlayerInventory.Equipment[i].DurabilityStats.TakeDamageHit(durabilityInput);
                }
            }

            // The stun restarts from the initial rotation, so overlapping stuns do not compound
            // the tilt.
            if (hitData.Stun > 0f && Time.time - stunTimestamp > 0.1f)
            {
                stunTimestamp = Time.time;
                gruntSfx.Play(transform);
                playerMovementController.SetRootRotation(initialRootRotation);

                if (stunCoroutine != null)
                {
                    StopCoroutine(stunCoroutine);
                }

                stunCoroutine = StartCoroutine(StunCoroutine(hitData));

                // A strong stun, meaning strength 1 or more on an unblocked hit, halts movement.
                // It then starts a guard break if the block just failed, or a flinch otherwise.
                if (!IsWeakStun(hitData) && !HasActiveFrameBase)
                {
                    PlayerMovementController.Stop();

                    if (!PlayerGuard.GuardBreak())
                    {
                        TriggerAction<PlayerActionLogic.PlayerActionGuardFlinch>();
                    }
                }
            }
        }

        private void Die(string sourceName)
        {
            if (isDead)
            {
                return;
            }

            DeathEvent.Invoke(sourceName);
            UnsubscribeEvents();
            isDead = true;
        }

        /// <summary>
        /// Runs in two 0.15 s phases: the player tilts up to 35° around the hit direction while
        /// blur ramps to 0.35, then both return. Weak stuns only blur.
        /// </summary>
        private IEnumerator StunCoroutine(HitDetection.HitData hitData)
        {
            const float duration = 0.15f;

            float currentTime = 0f;
            var endRot = initialRootRotation * Quaternion.AngleAxis(35f, hitData.HitDirection);
            directionalBlur.Angle = Random.Range(-360, 360);
            directionalBlur.enabled = true;

            while (currentTime < duration)
            {
                currentTime += Time.deltaTime;
                float ratio = currentTime / duration;

                if (!IsWeakStun(hitData))
                {
                    playerMovementController.SetRootRotation(Quaternion.Slerp(initialRootRotation, endRot, ratio));
                }

                directionalBlur.Strength = Mathf.Lerp(0f, 0.35f, ratio);
                yield return null;
            }

            currentTime = 0f;

            while (currentTime < duration)
            {
                currentTime += Time.deltaTime;
                float ratio = currentTime / duration;

                if (!IsWeakStun(hitData))
                {
                    playerMovementController.SetRootRotation(Quaternion.Slerp(endRot, initialRootRotation, ratio));
                }

                directionalBlur.Strength = Mathf.Lerp(0.35f, 0f, ratio);
                yield return null;
            }

            directionalBlur.enabled = false;

            // Cleared once finished, so ConfirmHit stops only a stun that is still running.
            stunCoroutine = null;
        }

        private bool IsWeakStun(HitDetection.HitData hitData)
        {
            // Weak stuns skip the tilt and the movement stop.
            return hitData.Stun < 1f || hitData.Blocked;
        }
    }
}
