/*
 * Drives the left and right bash hitboxes. ActivateBash builds the hit data for one punch from
 * either bare-fist stats or the equipped weapon, adds perks and buffs, and arms the hitbox of the
 * chosen hand. The collision handlers play sounds, fire procs, spend durability and rebroadcast
 * every hit through BashHitboxCollisionEvent. The handlers read the flags stored by the most
 * recent ActivateAttack call, so a hit uses the modifiers of the latest activation. Only
 * right-hand collisions check for the DragonPunch ability and the GodHand and EyeOfTheStorm
 * combos.
 */
using System;
using UnityEngine;

namespace PlayerLogic
{
    public class PlayerBashController : PlayerAttackController<PlayerBashController>
    {
        [SerializeField] private HitDetection.Hitbox leftBashHitbox;
        [SerializeField] private HitDetection.Hitbox rightBashHitbox;
        [SerializeField] private HitDetection.HitData bashHitData = HitDetection.HitData.Default;
        [SerializeField] private SfxGroup bashHitSfx;

        /// <summary>
        /// Scales weapon damage when bashing with a weapon equipped, and serves as the attack-bonus
        /// coefficient when empty-handed.
        /// </summary>
        private const float UnarmedAttackCoefficient = .5f;
        /// <summary>
        /// Serves both as the rapid-fire reset period and as a factor in gauntlet durability cost.
        /// </summary>
        private const float UnarmedRapidFireInterval = .2f;

        /// <summary>
        /// Starts with an empty delegate so it can be invoked without a null check.
        /// </summary>
        public static event Action<Collision, HitDetection.Hitbox, HitDetection.HitData> BashHitboxCollisionEvent =
            delegate { };


        protected override void ProcessAwake()
        {
            // Both hands share OnBashHitboxCollision, and only the right-hand handler adds extra
            // procs. ProcessDestroy removes the same handlers.
            leftBashHitbox.HitboxCollisionEvent += OnLeftBashHitboxCollision;
            rightBashHitbox.HitboxCollisionEvent += OnRightBashHitboxCollision;
        }

        protected override void ProcessDestroy()
        {
            leftBashHitbox.HitboxCollisionEvent -= OnLeftBashHitboxCollision;
            rightBashHitbox.HitboxCollisionEvent -= OnRightBashHitboxCollision;
        }

        public void ActivateBash(bool activate, bool rightHand = false, bool heavyStrike = false, bool thrust = false, bool rapidFire = false, bool dp = false)
        {
            // Each call handles only one hand's hitbox. Passing activate false disarms that
            // hitbox. The dp flag raises force by 1.5x and makes the hit unblockable.
            void ProcessBashHitbox(HitDetection.Hitbox bashHitbox)
            {
                if (SideWeaponLogic.SubWeaponController<SideWeaponLogic.FistWeaponController>.Equipped)
                {
                    // Only the punching hand's fist extension is enabled, and both are turned off
                    // on deactivation.
                    SideWeaponLogic.FistWeaponController.EnableLeftFistExtensionCollider(activate && !rightHand);
                    SideWeaponLogic.FistWeaponController.EnableRightFistExtensionCollider(activate && rightHand);
                }

                if (activate)
                {
                    bool empty = !PlayerWeaponController.EquippedWeaponContainer.Equipped;

                    // Rapid-fire jabs skip the punch sounds and the heavy-strike procs.
                    if (!rapidFire)
                    {
                        if (heavyStrike)
                        {
                            SoundBridge.Hooks.HeavyPunchSfx.Play(bashHitbox.transform.position);
                        }
                        else
                        {
                            SoundBridge.Hooks.PunchSfx.Play(bashHitbox.transform.position);
                        }
                        if (heavyStrike)
                        {
                            ProcHeavyStrikeSpell(rightHand);

                            // BloodyPalm procs only on a heavy strike made with no weapon
                            // equipped.
                            if (empty && Player.HasPerkType(PerkDataEquip.EquipPerkType.BloodyPalm))
                            {
                                Transform hitTransform = Player.PlayerCam.transform;
                                Vector3 procPosition = hitTransform.position + hitTransform.forward;
                                ProcController.BloodOrbProc(procPosition);
                            }
                        }
                    }

                    WeaponContent newestWeaponContent = PlayerWeaponController.EquippedWeaponContainer.MainHandContent;
                    WeaponContent lastWeaponContent = PlayerWeaponController.EquippedWeaponContainer.OffHandContent;

                    // When dual wielding, the right hand uses the main-hand content and the left
                    // hand the off-hand content. Otherwise the main hand is always used.
                    WeaponContent selectedWeaponContent = (PlayerWeaponController.UsingDualWieldWeapon ? (rightHand ? newestWeaponContent : lastWeaponContent) : newestWeaponContent);
                    // FistsOfSteel replaces the bare bash damage with a flat 25.
                    float hitDataDamage = Player.HasPerkType(PerkDataEquip.EquipPerkType.FistsOfSteel) ? 25 : bashHitData.Damage;

                    if (SideWeaponLogic.SubWeaponController<SideWeaponLogic.FistWeaponController>.Equipped)
                    {
                        hitDataDamage += SideWeaponLogic.FistWeaponController.GetActiveWeaponDamage();
                    }

                    // With a bash damage of 10 and fist-weapon damage of 5, empty hands give 15.
                    // Holding a weapon with 40 damage gives 40 * 0.5 = 20 instead.
                    float damage = empty ? hitDataDamage : selectedWeaponContent.HitData.Damage * UnarmedAttackCoefficient;

                    if (Player.HasPerkType(PerkDataEquip.EquipPerkType.BodySlam))
                    {
                        // BodySlam adds half the total defense, rounded down; a defense of 15 adds
                        // 7.
                        damage += Mathf.FloorToInt(Player.PlayerStats.DefenseTotal * .5f);
                    }

                    damage += PlayerStats.GetAttackBonus(empty ? UnarmedAttackCoefficient : selectedWeaponContent.AttackCoefficient);

                    float permaBoost = Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.Savagery).PercentValue;
                    float channelBoost = Player.GetChallengeBuffPercent(ChallengeOrbs.ChallengeBuffData.ChallengeBuff.BashDamageBoost);

                    // The Savagery perk and the bash challenge buff are used as plain factors.
                    damage *= permaBoost * channelBoost;

                    HitDetection.HitData instanceHitData = empty ? bashHitData : selectedWeaponContent.HitData;

                    instanceHitData.Source = HitDetection.HitSource.Player;

                    // The strike multipliers are applied before the crit roll, which may change
                    // damage through the ref argument. The value is floored only at the end.
                    damage *= GetBaseDamageMultiplier();
                    instanceHitData.Crit = PlayerStats.RollAndProcessCrit(ref damage);
                    instanceHitData.Damage = Mathf.FloorToInt(damage);
                    instanceHitData.Force *= GetBaseForceMultiplier();

                    if (dp)
                    {
                        instanceHitData.Force *= 1.5f;
                        instanceHitData.Unblockable = true;
                    }

                    bashHitbox.Activate(instanceHitData);
                }
                else
                {
                    bashHitbox.Deactivate();
                }
            }

            ActivateAttack(activate, rightHand, heavyStrike, thrust, rapidFire);

            // The rightHand flag picks which hitbox is processed.
            ProcessBashHitbox(rightHand ? rightBashHitbox : leftBashHitbox);
        }

        public void UpdateRapidFire(ref float timestamp)
        {
            UpdateRapidFire(ref timestamp, UnarmedRapidFireInterval, leftBashHitbox, rightBashHitbox);
        }

        private void ProcessBashHitDurabilityUse()
        {
            // Rapid-fire hits cost 0.33 of a normal hit. Rapid-fire gauntlet wear is therefore
            // 0.33 * 0.2 = 0.066 per hit.
            float useCoefficient = RapidFire ? RapidFireMultiplier : 1;

            if (SideWeaponLogic.SubWeaponController<SideWeaponLogic.FistWeaponController>.Equipped)
            {
                Equipment gauntlets = Player.PlayerInventory.GetEquippedItemOfType(Equipment.EquipmentType.Gauntlets);

                if (gauntlets)
                {
                    gauntlets.DurabilityStats.TakeDamageUse(useCoefficient * UnarmedRapidFireInterval);
                }
            }
            if (Player.HasPerkType(PerkDataEquip.EquipPerkType.BodySlam))
            {
                Player.PlayerInventory.PerkUseDurability(PerkDataEquip.EquipPerkType.BodySlam, useCoefficient * .1f);
            }
        }

        private void OnBashHitboxCollision(Collision collision, HitDetection.Hitbox hitbox, HitDetection.HitData hitData)
        {
            // On-hit procs fire for every collision, before any filtering.
            ProcController.ProcBashOnHitEffect();

            if (HeavyStrike)
            {
                ProcController.ProcPowerStrikeOnHitEffect();
            }

            // The contact sound needs positive damage and at least one contact point, because
            // GetContact(0) requires one.
            if (hitData.Damage > 0 && collision.contactCount > 0)
            {
                Vector3 contactPoint = collision.GetContact(0).point;

                bashHitSfx.Play(contactPoint);

                if (SideWeaponLogic.SubWeaponController<SideWeaponLogic.FistWeaponController>.Equipped)
                {
                    SideWeaponLogic.SubWeaponController<SideWeaponLogic.FistWeaponController>.PlayHitSfx(contactPoint);
                }
            }

            EnemyLogic.EnemyHitReceiver enemyHitReceiver = collision.gameObject.GetComponentInParent<EnemyLogic.EnemyHitReceiver>();

            // AlreadyHit limits the enemy-specific effects and durability cost to the first
            // contact of this hitbox with that enemy.
            if (enemyHitReceiver && !enemyHitReceiver.AlreadyHit(hitbox))
            {
                bool toolHit = hitData.Damage > 0;
                Vector3 sfxPosition = collision.transform.position;

                if (toolHit)
                {
                    bashHitSfx.Play(sfxPosition);
                }

                ProcController.TryPerfectParryExplosion();

                if (SideWeaponLogic.SubWeaponController<SideWeaponLogic.FistWeaponController>.Equipped && toolHit)
                {
                    SideWeaponLogic.SubWeaponController<SideWeaponLogic.FistWeaponController>.PlayHitSfx(sfxPosition);
                }

                ProcessBashHitDurabilityUse();
            }

            // Subscribers receive every collision, including repeat hits and non-enemy objects.
            BashHitboxCollisionEvent(collision, hitbox, hitData);
        }

        private void OnLeftBashHitboxCollision(Collision collision, HitDetection.Hitbox hitbox, HitDetection.HitData hitData)
        {
            OnBashHitboxCollision(collision, hitbox, hitData);
        }

        private void OnRightBashHitboxCollision(Collision collision, HitDetection.Hitbox hitbox, HitDetection.HitData hitData)
        {
            OnBashHitboxCollision(collision, hitbox, hitData);

            // DragonPunch procs while an ability action is in progress. It uses the struck
            // object's horizontal position at the player's height.
            if (Player.SpecialAbility is SpecialAbilities.DragonPunch && PlayerActionLogic.PlayerActionController.InAction<PlayerActionLogic.PlayerActionAbility>())
            {
                Vector3 procPosition = collision.transform.position;
                procPosition.y = transform.position.y;

                ProcController.DragonPunchProc(procPosition);
            }
            // With checkFirstPerformed false, these combo checks pass whenever the combo is among
            // the performed combos, not only when it has the highest priority.
            if (!RapidFire && !PlayerWeaponController.EquippedWeaponContainer.Equipped && PlayerCombos.PriorityComboPerformed(PlayerCombos.GodHand, false))
            {
                ProcController.PerfectParryExplosion(25);
            }
            if (PlayerCombos.PriorityComboPerformed(PlayerCombos.EyeOfTheStorm, false) && !RapidFire)
            {
                ProcController.FreezeProc(collision.transform, false);
            }
        }
    }
}
