/*
 * Tracks a guard meter and decides, for each incoming hit, whether the player's active block
 * absorbs it, turns it into a parry, or breaks. PlayerHitReceiver calls Block while processing a
 * hit. Block spends meter, wears weapon or perk durability, plays feedback and reports through its
 * out ratio how much damage still passes. When the meter runs out the block fails and sets
 * guardBroken, which GuardBreak reads when the same hit later stuns the player. Update clears that
 * flag and refills the meter whenever the player is neither blocking nor in guard break. Attack
 * warnings arrive through InstanceTracker callbacks registered in Awake and removed in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static PlayerActionLogic.PlayerActionController;
using PlayerActionLogic;

namespace PlayerLogic
{
    public class PlayerGuard : MonoBehaviour
    {
        /// <summary>
        /// Starts with an empty handler so Invoke needs no null check; Block raises it once for
        /// each successful parry.
        /// </summary>
        public static event Action ParryEvent = () => { };

        /// <summary>
        /// True for 0.1 s after the last successful block or parry, since both paths set
        /// blockTimestamp.
        /// </summary>
        public bool JustBlocked => Time.time - blockTimestamp < 0.1f;

        /// <summary>
        /// True within ParryCooldown (1 s) of the last parry, and Block treats any block inside
        /// that span as a parry too.
        /// </summary>
        public bool JustParried => Time.time - parryTimestamp < ParryCooldown;

        [SerializeField] private SfxGroup blockSfx, parrySfx;

        private float blockTimestamp, parryTimestamp = -1f;
        /// <summary>
        /// Attack warnings that currently exist, kept in step by the InstanceTracker callbacks;
        /// Block scans them to widen the parry window.
        /// </summary>
        private HashSet<AttackWarning> attackWarnings = new HashSet<AttackWarning>();

        /// <summary>
        /// lastGuardMeter holds the value left by the previous UpdateGuardValue call; it is used to
        /// skip redundant UI updates and as the pre-hit meter in Block.
        /// </summary>
        private float currentGuardMeter, maxGuardMeter, lastGuardMeter;

        private float currentRechargeTime;

        private const float ParryCooldown = 1f;

        /// <summary>
        /// Each recharge step adds RechargeRatio of the maximum, 0.05 out of 5, once every
        /// RechargeRate seconds.
        /// </summary>
        private const float GuardMeter = 5f, RechargeRatio = 0.01f, RechargeRate = 0.025f;

        /// <summary>
        /// Set when a block fails because the meter emptied, and stays set until this component's
        /// next Update.
        /// </summary>
        private bool guardBroken;
        
        private static bool IsBlocking => InAction<PlayerActionBlock>();

        private void Awake()
        {
            maxGuardMeter = GuardMeter;
            currentGuardMeter = maxGuardMeter;
            InstanceTracker<AttackWarning>.RegisterListener(OnAttackWarningAdded, OnAttackWarningRemoved);
        }
        
        private void OnDestroy()
        {
            InstanceTracker<AttackWarning>.UnregisterListener(OnAttackWarningAdded, OnAttackWarningRemoved);
        }

        private void Update()
        {
            // Clearing the flag here limits guardBroken to the hits handled between two Updates.
            guardBroken = false;

            if (IsBlocking || InAction<PlayerActionGuardBreak>())
            {
                // Recharge progress is discarded while blocking or guard-broken, so refilling
                // resumes only after a full idle interval.
                currentRechargeTime = 0f;
                return;
            }

            currentRechargeTime += Time.deltaTime;

            // The timer resets to zero instead of subtracting RechargeRate, so at most one step
            // happens per frame. From empty, 100 steps of 0.025 s make a full refill take at least
            // 2.5 s, and longer when frames are slower.
            if (currentRechargeTime < RechargeRate)
            {
                return;
            }

            UpdateGuardValue(maxGuardMeter * RechargeRatio);
            currentRechargeTime = 0f;
        }

        public bool GuardBreak()
        {
            // Acts only after a failed Block has set guardBroken and while guard break is not
            // already playing; returning false lets the caller fall back to a flinch.
            if (!guardBroken || InAction<PlayerActionGuardBreak>())
            {
                return false;
            }

            TriggerAction<PlayerActionGuardBreak>();
            guardBroken = false;
            return true;
        }

        /// <summary>
        /// Returns true when the hit is absorbed. guardDamageRatio is the share of damage that
        /// still passes: 1 when not blocking, when the meter is empty or when the hit is
        /// unblockable; 0 or 0.5 on success; 0.1 to 1 on guard break.
        /// </summary>
        public bool Block(HitDetection.ProcessHitDataEventArgs args, Vector3 point, out float guardDamageRatio)
        {
            if (!IsBlocking || currentGuardMeter <= 0f)
            {
                guardDamageRatio = 1f;
                return false;
            }

            var data = args.HitData;
            // Captured before this hit's cost is applied, for the overflow ratio at the end.
            float originalGuardMeter = lastGuardMeter;
            var cost = data.Force;
            // Scales the weapon or perk durability wear only, not the meter cost.
            float attackCostMultiplier = 1f;
            // Not null here because IsBlocking was checked above.
            var activeBlockAction = GetActiveAction<PlayerActionBlock>();
            bool shieldWeapon = PlayerWeaponController.UsingShieldWeapon;

            if (Player.HasChallengeOrb(ChallengeOrbs.ChallengeOrbData.ChallengeType.CrushingBlows))
            {
                if (data.Source == HitDetection.HitSource.Enemy)
                {
                    var orbData = Player.GetChallengeOrbData(ChallengeOrbs.ChallengeOrbData.ChallengeType.CrushingBlows);
                    float eliteMultiplier = MathFormulas.AdditivePercentMultiplier((orbData.Value));
                    attackCostMultiplier *= eliteMultiplier;
                    cost *= eliteMultiplier;
                }
            }

            if (shieldWeapon)
            {
                cost *= 0.75f;
            }

            const float parryWindow = 0.4f, earlyParryWindow = 0.2f;
            float timeHoldingBlock = activeBlockAction.TimeHoldingBlock;
            bool parry = false;
            // Holding block for under 0.2 s when hit counts as a parry. Between 0.2 and 0.4 s it
            // counts only when a parryable warning sits on a parent of the hitting hitbox.
            if (timeHoldingBlock < parryWindow)
            {
                parry = timeHoldingBlock < earlyParryWindow;

                if (!parry)
                {
                    foreach (var attackWarning in attackWarnings)
                    {
                        Transform t = attackWarning.transform.parent;
                        if (args.Hitbox && args.Hitbox.transform.IsChildOf(t) && attackWarning.CanParry)
                        {
                            parry = true;
                        }
                    }
                }
            }

            bool isParry;
            // Example: Force 4 with a shield weapon costs 3, and as a parry 0.75.
            if (parry || JustParried)
            {
                cost *= 0.25f;
                attackCostMultiplier *= 0.25f;
                isParry = true;
            }
            else
            {
                // Unblockable hits pass straight through unless parried, and no meter is spent on
                // them.
                if (data.Unblockable)
                {
                    guardDamageRatio = 1f;
                    return false;
                }

                isParry = false;
            }

            UpdateGuardValue(-cost);

            if (currentGuardMeter <= 0f)
            {
                // Emptying the meter makes this block wear the weapon ten times as much.
                attackCostMultiplier *= 10f;
            }

            bool noEquipment = !PlayerWeaponController.EquippedWeaponContainer.Equipped;
            bool fistsOfSteel = Player.HasPerkType(PerkDataEquip.EquipPerkType.FistsOfSteel);

            if (noEquipment)
            {
                if (fistsOfSteel)
                {
                    // Bare-handed blocks wear only items carrying the FistsOfSteel perk, at a
                    // quarter of the weapon rate; without the perk nothing is worn.
                    Player.PlayerInventory.PerkUseDurability(PerkDataEquip.EquipPerkType.FistsOfSteel, attackCostMultiplier * 0.25f);
                }
            }
            else
            {
                PlayerWeaponController.EquippedWeaponContainer.WeaponPickUp.DurabilityStats
                    .TakeDamageHit(attackCostMultiplier);
            }

            if (currentGuardMeter > 0f)
            {
                if (isParry)
                {
                    parrySfx.Play(point);
                    parryTimestamp = Time.time;
                    activeBlockAction.PlayParryAnimation();
                    ComboIndicator.AddParryBonus();
                    TimeScaleController.SlowMo(0.2f);
                    Player.TriggerPerfectionist();

                    if (Player.HasPerkType(PerkDataEquip.EquipPerkType.ReactiveMind))
                    {
                        PlayerWeaponController.CastAllSpells();
                    }

                    if (Quests.QuestController.ActiveQuestObjective == Quests.QuestObjectiveData.QuestObjectiveType.Parries)
                    {
                        UI.QuestObjectiveHUD.UpdateObjectiveCounter(-1);
                    }

                    ParryEvent.Invoke();
                }
                else
                {
                    activeBlockAction.PlayBlockAnimation();
                    ComboIndicator.AddBlockBonus();
                    TimeScaleController.SlowMo();
                }

                if (Player.SpecialAbility.IsActive<SpecialAbilities.HolySpirit>())
                {
                    ((SpecialAbilities.HolySpirit) Player.SpecialAbility).FireProjectile();
                }

                // A bare-handed block lets half the damage through unless FistsOfSteel or a parry
                // cancels it.
                guardDamageRatio = !noEquipment || fistsOfSteel || isParry ? 0f : 0.5f;
                ProcController.ParryStun();
                Player.FrameDelayAllowBlockCancel();
                blockSfx.Play(point);
                blockTimestamp = Time.time;
                return true;
            }

            // Worked case: with 2 meter left and a cost of 4, originalGuardMeter becomes -2 and
            // the ratio is |-2/4| = 0.5, so half the hit gets through. The clamp keeps at least a
            // tenth.
            originalGuardMeter -= cost;
            float ratioDamageTaken = Mathf.Abs(originalGuardMeter / cost);
            guardDamageRatio = Mathf.Clamp(ratioDamageTaken, 0.1f, 1f);
            guardBroken = true;
            return false;
        }

        private void UpdateGuardValue(float delta)
        {
            currentGuardMeter += delta;
            currentGuardMeter = Mathf.Clamp(currentGuardMeter, 0f, maxGuardMeter);

            // Skips the UI call when clamping leaves the value unchanged, for example when
            // recharging at full.
            if (Math.Abs(currentGuardMeter - lastGuardMeter) > 0.001f)
            {
                UI.PlayerProgressBars.UpdateGuardBar(currentGuardMeter / maxGuardMeter);
            }

            lastGuardMeter = currentGuardMeter;
        }

        private void OnAttackWarningAdded(AttackWarning attackWarning)
        {
            attackWarnings.Add(attackWarning);
        }

        private void OnAttackWarningRemoved(AttackWarning attackWarning)
        {
            attackWarnings.Remove(attackWarning);
        }
    }
}
