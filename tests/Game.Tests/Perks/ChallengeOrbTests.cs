/*
 * Each test sets up a world or session through the rigs and then acts: it presses Use, activates a
 * statue, loads saved orb data or calls AddChallenges. It then reads the player's list of orb
 * pickups and the player's curse and boon queries. State is shared through the static Global,
 * Player and PlayerInventory, which each test's rigs rebuild.
 */
using System.Linq;
using ChallengeOrbs;
using PlayerLogic;
using Tests.Rooms;
using UnityEngine;
using Xunit;
using Curse = ChallengeOrbs.ChallengeOrbData.ChallengeType;
using Boon = ChallengeOrbs.ChallengeBuffData.ChallengeBuff;

namespace Tests.Perks
{
    /// <summary>
    /// Challenge orbs: a curse the rules obey and a boon the stats fold in; saved with the session,
    /// added for New Game+, purged at a statue.
    /// </summary>
    public class ChallengeOrbTests : GameTest
    {
        /// <summary>
        /// Read through the static player on every use, so it follows whichever player the current
        /// test built.
        /// </summary>
        private static PlayerStats Stats => PlayerLogic.Player.PlayerStats;

        [Fact]
        public void PickingUpAnOrbCursesTheEnemiesAndBoostsTheAttack()
        {
            RoomsRig.World();
            PerkRig.OrbController();
            // At z 0.2 the orb stands within reach of the rig's player at the origin; the curse
            // and boon assets are loaded by their enum names.
            ChallengeOrb orb = PerkRig.ChallengeOrb(new Vector3(0, 0, 0.2f), PerkRig.Curse(Curse.DurableEnemies), PerkRig.Boon(Boon.AttackBoost));
            Engine.Run(5);
            // Attack, enemy health multiplier and boon amount are taken before the pickup as the
            // baseline the later asserts scale.
            int attack = Stats.AttackTotal;
            float enemyHealth = MathFormulas.EnemyHealthMultiplier;
            int amount = orb.ChallengeOrbPickUpData.BuffAmount;

            // Use is held for one frame and released on the next, as a real button press would be.
            Global.GameInput.FindAction("Player/Use").Press();
            Engine.Step();
            Global.GameInput.FindAction("Player/Use").Release();
            Engine.Step();

            // Unity's bool conversion of a destroyed object is false, so this checks that the
            // pickup removed the orb.
            Assert.False(orb);
            ChallengeOrbPickUpData held = Assert.Single(Stats.ChallengeOrbPickUpDatum);
            Assert.Equal(Curse.DurableEnemies, held.ChallengeOrbData.MyChallengeType);
            Assert.True(PlayerLogic.Player.HasChallengeOrb(Curse.DurableEnemies));
            // The boon adds its amount as a percent, floored: attack 50 with amount 20 gives
            // floor(50 × 1.2) = 60.
            Assert.Equal(Mathf.FloorToInt(attack * (1 + amount / 100f)), Stats.AttackTotal);
            // DurableEnemies scales the enemy health multiplier by 1.25, compared to three
            // decimals.
            Assert.Equal(enemyHealth * 1.25f, MathFormulas.EnemyHealthMultiplier, 3);
            AssertNoExceptions();
        }

        [Fact]
        public void TheStatuePurgesACurseForEssenceOnceAndTheBoonStays()
        {
            RoomsRig.World();
            // The orb goes straight into the player's list with amount 20, skipping the pickup.
            Stats.ChallengeOrbPickUpDatum.Add(new ChallengeOrbPickUpData(PerkRig.Curse(Curse.DeadlyTraps), PerkRig.Boon(Boon.LuckBoost), 20));
            PurgingStatue statue = PerkRig.PurgingStatue();
            Engine.Step();
            int cost = MathFormulas.GetPurgingStoneCost();
            // One essence short of the cost, so the first activation must do nothing.
            PlayerInventory.Essence = cost - 1;

            statue.Activate();
            Assert.True(PlayerLogic.Player.HasChallengeOrb(Curse.DeadlyTraps));

            PlayerInventory.Essence = cost;
            statue.Activate();
            Engine.Step();

            // The purge spends exactly the cost, which leaves 0.
            Assert.Equal(0, PlayerInventory.Essence);
            Assert.False(PlayerLogic.Player.HasChallengeOrb(Curse.DeadlyTraps));
            // Amount 20 reads back as 1.2, so the boon's percent survives the purge of its curse.
            Assert.Equal(1.2f, PlayerLogic.Player.GetChallengeBuffPercent(Boon.LuckBoost), 3);
            // The spent trigger and the disabled component make the statue single-use.
            Assert.False(statue.triggerCollider.enabled);
            Assert.False(statue.enabled);
            AssertNoExceptions();
        }

        [Fact]
        public void SavedOrbsComeBackWithTheSession()
        {
            GameRig.Global();
            // Without IsValid the session data would not be read back as a save.
            Global.SessionProgressData.IsValid = true;
            // The purged entry should return as an orb whose curse no longer counts while its boon
            // still does.
            Global.SessionProgressData.ChallengeOrbSaveDatum.Add(new ChallengeOrbSaveData { MyChallengeType = Curse.EnemyCrit, MyChallengeBuff = Boon.SpeedBoost, Amount = 15, Purged = true });
            Global.SessionProgressData.ChallengeOrbSaveDatum.Add(new ChallengeOrbSaveData { MyChallengeType = Curse.HuntersMark, MyChallengeBuff = Boon.HealthBoost, Amount = 12 });
            GameRig.Session();
            PerkRig.OrbController();
            PlayerRig.Build();
            RoomsRig.Singletons();
            Engine.Step();

            // Both saved entries come back; only the unpurged curse is active, and the purged
            // one's boon keeps its amount of 15.
            Assert.Equal(2, Stats.ChallengeOrbPickUpDatum.Count);
            Assert.False(PlayerLogic.Player.HasChallengeOrb(Curse.EnemyCrit));
            Assert.True(PlayerLogic.Player.HasChallengeOrb(Curse.HuntersMark));
            Assert.Equal(15, PlayerLogic.Player.GetChallengeBuffAmount(Boon.SpeedBoost));
            AssertNoExceptions();
        }

        [Fact]
        public void NewGamePlusAddsDistinctOrbsLeavingOutWhatTheClassBans()
        {
            RoomsRig.World();
            // Values 0 to 16 are cast to curses, and every curse after DeadlyTraps except
            // EliteBosses is banned.
            Global.PlayerClass.BannedChallengeTypes = Enumerable.Range(0, 17).Select(i => (Curse)i).Where(c => c != Curse.EliteBosses && c > Curse.DeadlyTraps).ToList();

            // Six are asked for, one more than the unbanned curses, so the cap on distinct curses
            // shows.
            ChallengeOrbController.AddChallenges(6);

            // Five curses are left unbanned (the first four and EliteBosses): six asked, five given, each once.
            var curses = Stats.ChallengeOrbPickUpDatum.Select(d => d.ChallengeOrbData.MyChallengeType).ToList();
            Assert.Equal(5, curses.Count);
            Assert.Equal(curses.Count, curses.Distinct().Count());
            // Each orb's boon also differs from the others'.
            Assert.Equal(curses.Count, Stats.ChallengeOrbPickUpDatum.Select(d => d.ChallengeBuffData.MyChallengeBuff).Distinct().Count());
            Assert.DoesNotContain(curses, c => Global.PlayerClass.BannedChallengeTypes.Contains(c));
        }
    }
}
