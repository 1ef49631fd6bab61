using System;
using System.Collections.Generic;
using ChallengeOrbs;
using UnityEngine;

namespace PlayerLogic
{
    /// <summary>
    /// Holds the player's base stats and perk levels. The Total properties fold in sin level,
    /// permanent perk and challenge buff multipliers on every read.
    /// </summary>
    public class PlayerStats
    {
        /// <summary>
        /// A level of -1 means the perk is not owned. Initialize seeds every enum value with -1,
        /// and a value of 0 or more counts as owned.
        /// </summary>
        public Dictionary<PerkDataEquip.EquipPerkType, int> PerkLevels = new Dictionary<PerkDataEquip.EquipPerkType, int>();
        public Dictionary<PerkDataPermanent.PermanentPerkType, int> PermanentPerkLevels = new Dictionary<PerkDataPermanent.PermanentPerkType, int>();
        public List<ChallengeOrbPickUpData> ChallengeOrbPickUpDatum = new List<ChallengeOrbPickUpData>();
        public HashSet<PerkDataPermanent.PermanentPerkType> GuaranteedSelectedPerks { get; } = new HashSet<PerkDataPermanent.PermanentPerkType>();

        public int Attack;
        public int Defense;
        public int Health;
        public int Speed;
        public int Luck;

        private bool hotStreakCrit = false;

        public int AttackTotal
        {
            get
            {
                // bases
                var flatValue = Attack + MathFormulas.HoarderStatAddedAmount;

                // increases / stat scaling
                var sinStatBonus = MathFormulas.GetSinLevelBaseStatBonus(Global.SessionProgressData.BaseStats.Attack);
                var percentBoostPerm = Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.Vigor).PercentValue;
                var percentBoostChallenge = Player.GetChallengeBuffPercent(ChallengeBuffData.ChallengeBuff.AttackBoost);
                
                // final
                return (int)Mathf.FloorToInt((flatValue + sinStatBonus) * percentBoostPerm * percentBoostChallenge);
            }
        }
        public int DefenseTotal
        {
            get
            {
                var flatValue = Defense + MathFormulas.HoarderStatAddedAmount;
                var sinStatBonus = MathFormulas.GetSinLevelBaseStatBonus(Global.SessionProgressData.BaseStats.Defense);
                var percentBoostPerm = Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.Resilience).PercentValue;
                var percentBoostChallenge = Player.GetChallengeBuffPercent(ChallengeBuffData.ChallengeBuff.DefenseBoost);
                return (int)Mathf.FloorToInt((flatValue + sinStatBonus) * percentBoostPerm * percentBoostChallenge);
            }
        }
        public int HealthTotal
        {
            get
            {
                // Health gets double the hoarder amount that the other stats get.
                var flatValue = Health + MathFormulas.HoarderStatAddedAmount * 2;
                var sinStatBonus = MathFormulas.GetSinLevelBaseStatBonus(Global.SessionProgressData.BaseStats.Health);
                var percentBoostPerm = Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.Vitality).PercentValue;
              
                var sinPercentReduction = 1f;
                if (Player.HasPermanentPerkType(PerkDataPermanent.PermanentPerkType.DevilsLuck))
                {
                    // DevilsLuck lowers health by the perk value, capped at the current crit
                    // chance. If crit chance is 0, no health is lost.
                    sinPercentReduction = MathFormulas.SubtractivePercentMultiplier(Mathf.Clamp(Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.DevilsLuck).GetValue(), 0, Player.PlayerStats.CritChance));
                }
                
                var percentBoostChallenge = Player.GetChallengeBuffPercent(ChallengeBuffData.ChallengeBuff.HealthBoost);
                
                var sub = (int)Mathf.FloorToInt((flatValue + sinStatBonus) * percentBoostPerm * sinPercentReduction * percentBoostChallenge);
                return sub;
            }
        }
        public int SpeedTotal
        {
            get
            {
                var flatValue = Speed + MathFormulas.HoarderStatAddedAmount;
                // The Perfectionist buff adds the larger of 100 or the flat value. For example, a
                // flat 40 becomes 140 and a flat 150 becomes 300.
                var perfectionistValue = Player.PerfectionistBuffActive ? Mathf.Max(100, flatValue) : 0;
                var totalPrePercent = flatValue + perfectionistValue;
                var sinStatBonus = MathFormulas.GetSinLevelBaseStatBonus(Global.SessionProgressData.BaseStats.Speed);
                var percentBoostPerm = Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.Haste).PercentValue;
                var percentBoostChallenge = Player.GetChallengeBuffPercent(ChallengeBuffData.ChallengeBuff.SpeedBoost);
                return (int)Mathf.FloorToInt((totalPrePercent + sinStatBonus) * percentBoostPerm * percentBoostChallenge);
            }
        }
        public int SpeedConverted => MathFormulas.GetSpeedTotalConverted(SpeedTotal);
        public int LuckTotal
        {
            get
            {
                var flatValue = Luck + MathFormulas.HoarderStatAddedAmount;
                var sinStatBonus = MathFormulas.GetSinLevelBaseStatBonus(Global.SessionProgressData.BaseStats.Luck);
                var percentBoostPerm = Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.Precision).PercentValue;
                var percentBoostChallenge = Player.GetChallengeBuffPercent(ChallengeBuffData.ChallengeBuff.LuckBoost);
                return (int)Mathf.FloorToInt((flatValue + sinStatBonus) * percentBoostPerm * percentBoostChallenge);
            }
        }
        public int CritChance => MathFormulas.GetLuckTotalConvertedToCrit(LuckTotal);

        /// <summary>
        /// Rarity bonus is the crit chance itself, so anything that changes luck or crit shifts
        /// loot rarity too.
        /// </summary>
        public int LuckRarityBonus => CritChance;
        
        // iterates the challenge orb pickup data list looking for a specific type
        public ChallengeOrbPickUpData GetChallengeOrbPickUpData(ChallengeOrbData.ChallengeType challengeType)
        {
            foreach (var challengeOrbBuffData in ChallengeOrbPickUpDatum)
            {
                if (challengeOrbBuffData.ChallengeOrbData.MyChallengeType == challengeType) return challengeOrbBuffData;
            }

            return null;
        }

        // Generates a number between 1 and 100, used for our own flat-out percentages
        public static int OneToHundred => UnityEngine.Random.Range(1, 101);

        // anything damage related that is applied to all weapons should go here
        public static float GlobalDamageMultiplier()
        {
            var baseValue = 1f;
            // multiplicitive
            if (Player.WeaponInfused) baseValue *= 1.25f; // infused from leprechaun

            // additive 
            // Check if the player has the "DevilsLuck" permanent perk
            if (Player.HasPermanentPerkType(PerkDataPermanent.PermanentPerkType.DevilsLuck))
            {
                // Apply the additive percentage multiplier based on the player's critical chance
                float multiplicativeProduct = MathFormulas.AdditivePercentMultiplier(Player.PlayerStats.CritChance);
                baseValue *= multiplicativeProduct;
            }

            // Check if the player has the "Bloodthirst" permanent perk
            if (Player.HasPermanentPerkType(PerkDataPermanent.PermanentPerkType.Bloodthirst))
            {
                // Calculate the damage bonus based on current health ratio, clamping it between the permanent perk's primary and secondary percent values
                var bonus = Mathf.Clamp(1f + (1f - Player.PlayerHealth.GetHealthRatio()), 1f, Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.Bloodthirst).SecondaryPercentValue);
                // Apply the Bloodthirst bonus
                baseValue *= bonus;
            }

            // Check if Doom is active
            if (Player.SpecialAbility.IsActive<SpecialAbilities.Doom>())
            {
                // Calculate the Doom damage bonus, each challenge orb pickup adds 10%
                var doomBonus = 1f + Player.PlayerStats.ChallengeOrbPickUpDatum.Count * 0.1f;
                // The count is never negative, so the floor at 1 only matters if the per-orb
                // factor changes.
                if (doomBonus < 1f) doomBonus = 1f;
                // Apply Doom special ability bonus (10% per challenge orb pickup)
                baseValue *= doomBonus;
            }
            
            // Return the final damage multiplier after applying all perks and special abilities
            return baseValue;
        }

        // all crit is rolling for crit and processing crit bonus for crit damage and on crit specifics
        public static bool RollAndProcessCrit(ref float damage)
        {
            float GetCritMultiplier() => Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.Ruin).PercentValue;
            
            // check for hot streak crit first -- guarantee the next hit
            if (Player.PlayerStats.hotStreakCrit)
            {
                // The guaranteed crit is used up here, and this crit does not set up another one,
                // so Hot Streak cannot chain.
                Player.PlayerStats.hotStreakCrit = false;
                damage = damage * GetCritMultiplier();
                return true;
            }
            
            // The crit chance is read once per roll, so the full chain of stats is recalculated on
            // every hit.
            var normalCrit = OneToHundred <= Player.PlayerStats.CritChance;
            var vanishCrit = Player.SpecialAbility is SpecialAbilities.Vanish { JustAttackedFromVanish: true };

            // reforged assasins get a guaranteed 100% crit chance while vanished and on their first attack.
            if (normalCrit || vanishCrit)
            {
                // a successful crit with the hot streak perk guarantees the crit for the next attack
                Player.PlayerStats.hotStreakCrit = Player.HasPerkType(PerkDataEquip.EquipPerkType.HotStreak);
                damage = damage * GetCritMultiplier();
                return true;
            }
            
            return false;
        }

        // these damge bonuses are from SPECIFICALLY weapons and their necessary information plus the attack coefficient from their upgrade level, attacktype, modifier, etc.
        public static float GetAttackBonus(float attackCoefficient) => Mathf.FloorToInt(attackCoefficient * Player.PlayerStats.AttackTotal);
        
        public void Initialize()
        {
            foreach (var equipPerkType in (PerkDataEquip.EquipPerkType[])Enum.GetValues(typeof(PerkDataEquip.EquipPerkType)))
            {
                // Dictionary.Add throws on a key that already exists, so Initialize must run once
                // per PlayerStats instance.
                PerkLevels.Add(equipPerkType, -1);
            }

            foreach (var permanentPerkType in (PerkDataPermanent.PermanentPerkType[])Enum.GetValues(typeof(PerkDataPermanent.PermanentPerkType)))
            {
                PermanentPerkLevels.Add(permanentPerkType, -1);
            }

            var baseStats = Global.SessionProgressData.BaseStats;

            // On first use, copies the class defaults into the session base stats and marks them
            // valid, so later calls reuse the saved values.
            if (!baseStats.IsValid)
            {
                // Keep track of what the inherit classes are to maintain and re-apply after deaths by checking saved stats      
                baseStats.Health = Global.PlayerClass.Health;
                baseStats.Speed = Global.PlayerClass.Speed;
                baseStats.Luck = Global.PlayerClass.Luck;
                baseStats.Defense = Global.PlayerClass.Defense;
                baseStats.Attack = Global.PlayerClass.Attack;
                baseStats.Perks = new List<PerkDataEquip.EquipPerkType>();
                
                foreach (var innatePerkData in Global.PlayerClass.InnateEquipPerks)
                {
                    baseStats.Perks.Add(innatePerkData.myEquipPerkType);
                }
            
                baseStats.IsValid = true;
            }

            Health = baseStats.Health;
            Speed = baseStats.Speed;
            Luck = baseStats.Luck;
            Defense = baseStats.Defense;
            Attack = baseStats.Attack;

            var playerClass = Global.PlayerClass;
            // in the first run where we don't have saved data this clears the innate perks which gets populated in the foreach right after. Else, this gets populated with our saved perks in the save file
            if (playerClass.MyType == PlayerClassData.PlayerClassType.Enigma)
            {
                // For the Enigma class, the innate perks are rebuilt from the saved base perks, so
                // the class list always matches what is stored.
                playerClass.InnateEquipPerks.Clear();
            }
            
            foreach (var equipPerk in baseStats.Perks)
            {
                PerkLevels[equipPerk] = 0;
                if (playerClass.MyType == PlayerClassData.PlayerClassType.Enigma)
                {
                    playerClass.InnateEquipPerks.Add(Global.GetEquipPerkData(equipPerk));
                }
            }

            // load in our saved game data -- don't break this. if the save data isn't valid, apply the current class base characteristics
            if (Global.SessionProgressData.IsValid)
            {
                foreach (var permanentSkillSaveData in Global.SessionProgressData.PermanentSkillSaveDatum)
                {
                    // Skips saved perk types no longer in the enum, so stale save entries do not
                    // add unknown keys.
                    if (Enum.IsDefined(typeof(PerkDataPermanent.PermanentPerkType), permanentSkillSaveData.MyType))
                    {
                        PermanentPerkLevels[permanentSkillSaveData.MyType] = permanentSkillSaveData.MyLevel;
                        if (permanentSkillSaveData.GuaranteedSelection) GuaranteedSelectedPerks.Add(permanentSkillSaveData.MyType);
                        PerkOrb.ActivatePersistentPerkEffects(permanentSkillSaveData.MyType);
                    }
                }

                // Special perks are stored in a separate save array that gets saved when the rift portal is interacted with
                foreach (var savedEquipPerkType in Global.SessionProgressData.SpecialPerks)
                {
                    // This goes through Player.PlayerStats, not this instance, so it assumes this
                    // object is that one. The increment relies on the key being seeded above.
                    Player.PlayerStats.PerkLevels[savedEquipPerkType]++;
                }
            }
            else
            {
                foreach (var startingPassivePerkData in Global.PlayerClass.StartingPassivePerks)
                {
                    PermanentPerkLevels[startingPassivePerkData.PassivePerk.MyPermanentPerkType] = startingPassivePerkData.StartingLevel;
                    PerkOrb.ActivatePersistentPerkEffects(startingPassivePerkData.PassivePerk.MyPermanentPerkType);
                }
            }
        }

        // given an equipment data for what implict damage to add on, unequipping and all the item stats, process all stats and set them globally here for reference and refreshes for the player
        public static void ProcessEquippedStats(bool unEquip, ItemStats itemStats, int implicitDefense = 0, int implicitSpeed = 0, int implicitAttack = 0, int implicitHealth = 0)
        {
            var playerStats = Player.PlayerStats;
            var playerHealth = Player.PlayerHealth;
            var modifier = unEquip ? -1 : 1;

            // The health ratio is captured before the stats change, so the comparison after the
            // refresh can spot a drop in max health.
            var healthRatio = playerHealth.GetHealthRatio();
            var healthTotal = implicitHealth + itemStats.HealthBonus;

            playerStats.Health += healthTotal * modifier;
            playerStats.Luck += itemStats.LuckBonus * modifier;
            playerStats.Defense += (implicitDefense + itemStats.DefenseBonus) * modifier;
            playerStats.Speed += (implicitSpeed + itemStats.SpeedBonus) * modifier;
            playerStats.Attack += (implicitAttack + itemStats.AttackBonus) * modifier;

            // The refresh runs only when the item adds health. An item that removes health, or a
            // net zero, skips it.
            if (healthTotal > 0)
            {
                playerHealth.RefreshHealth();

                // If we've unequipped this item, the refresh health bar will have readjusted to our max health value, however, our player's current health amount wont decrease. This just checks for that and decreases
                if (unEquip)
                {
                    var currentHealthRatio = playerHealth.GetHealthRatio();
                    if (healthRatio != currentHealthRatio)
                    {
                        // Negative damage is passed in, apparently to make the health component
                        // clamp current health to the new max. The exact effect depends on
                        // TakeDamage, which is not shown.
                        playerHealth.TakeDamage(-1);
                    }
                }
            }

            foreach (var perkLevel in itemStats.PerkBonuses)
            {
                // Unequipping subtracts the same perk levels it added. Each key must already exist
                // in PerkLevels, or the indexer throws.
                playerStats.PerkLevels[perkLevel.Key] += itemStats.PerkBonuses[perkLevel.Key] * modifier;
            }
        }
    }
}
