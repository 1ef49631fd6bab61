/*
 * Drives quests from creation to reward. Level builds a level scene with either a saved quest or
 * earlier completed levels, and Enter then sets the current level key and activates that level's
 * quest, as a transition would. GeneratedLevel and BareLevel instead run the game into a generated
 * DungeonA1. The tests push objective progress, end the level or claim rewards, and follow the
 * quest's state from Started to Completed or Failed and on to Returned. HandIn walks the dialogue
 * path at the quest giver. The static fields hold rig objects made by the helpers, so each helper
 * call replaces them.
 */
using System.Linq;
using Quests;
using Tests.Rooms;
using UI;
using UnityEngine;
using Xunit;
using ProgressState = UI.ProgressBlock.ProgressState;
using Objective = Quests.QuestObjectiveData.QuestObjectiveType;
using Reward = Quests.QuestRewardData.QuestRewardType;

namespace Tests.Perks
{
    /// <summary>
    /// Quests: made for the levels completed before, started on entering the level, counted on
    /// the HUD, completed, and their reward claimed.
    /// </summary>
    public class QuestTests : GameTest
    {
        /// <summary>
        /// Set by Level and by GeneratedLevel, and read by the tests that check the HUD's root and
        /// text.
        /// </summary>
        private static QuestObjectiveHUD hud;
        private static UnlockUI unlockUI;

        /// <summary>
        /// The level scene of a run with the quest pieces: the given quest saved in the session, or
        /// the given levels completed in earlier runs.
        /// </summary>
        private static void Level(QuestData saved, params string[] completed)
        {
            GameRig.Global();
            // A saved quest is added to session progress marked valid, and the first test then
            // finds it as the single quest in QuestController.Quests.
            if (saved != null)
            {
                Global.SessionProgressData.IsValid = true;
                Global.SessionProgressData.QuestDatum.Add(saved);
            }
            // Completed levels are saved before GameRig.Session runs, and the test for made quests
            // expects one quest per level in the order given here.
            foreach (string level in completed)
            {
                Global.SaveLevelProgress(level, ProgressState.VisitedCompleted);
            }
            GameRig.Session();
            Host.Build("ChallengeOrbController", go => go.AddComponent<ChallengeOrbs.ChallengeOrbController>());
            PlayerRig.Build();
            RoomsRig.Singletons();
            unlockUI = PerkRig.UnlockUI();
            hud = PerkRig.Quests();
            PerkRig.PerkIcons();
            // One frame lets the built pieces start before a test calls Enter.
            Engine.Step();
        }

        /// <summary>
        /// As a level transition does on entering the level.
        /// </summary>
        private static void Enter(string level)
        {
            // The current level key is set before the quest is activated, in the order a
            // transition uses.
            LevelProgressKey key = Global.GetLevelProgressKeyByName(level);
            GameSession.SetCurrentLevelProgressKey(key);
            QuestController.ActivateQuest(key);
        }

        [Fact]
        public void AQuestStartedOnEnteringItsLevelCountsParriesCompletesAndGivesItsReward()
        {
            // A parry objective paired with the MaxPassiveSkill reward.
            Level(new QuestData("DungeonA2", Objective.Parries, Reward.MaxPassiveSkill));
            QuestData quest = Assert.Single(QuestController.Quests);
            // Holding Haste at level 0 makes it the one perk the refreshed quest offers below, and
            // claiming the reward should raise it to max.
            PlayerLogic.Player.PlayerStats.PermanentPerkLevels[PerkDataPermanent.PermanentPerkType.Haste] = 0;

            Enter("DungeonA2");
            Engine.Step();
            Assert.Equal(QuestData.QuestState.Started, quest.MyState);
            Assert.True(hud.Root.activeSelf);
            // Starting the quest pops up the unlock window titled with the objective's name,
            // Riposte for parries.
            Assert.Equal("Riposte", unlockUI.TitleText.text);

            // Each call lowers the counter by one; after three the quest is expected to be
            // complete, so this parry quest asks for three.
            for (int parry = 0; parry < 3; parry++)
            {
                // As the player's guard reports each parry.
                QuestObjectiveHUD.UpdateObjectiveCounter(-1);
            }
            Assert.Equal(QuestData.QuestState.Completed, quest.MyState);
            Assert.False(hud.Root.activeSelf);
            // On completion the popup's title changes to the reward type's name.
            Assert.Equal("MaxPassiveSkill", unlockUI.TitleText.text);

            // Back with the quest giver: the reward entry of the perk offered is claimed.
            QuestController.RefreshQuests();
            // RefreshQuests filled the passive skill choices with the one perk held.
            Assert.Equal(new[] { PerkDataPermanent.PermanentPerkType.Haste }, quest.PassiveSkillSelections);
            QuestRewardTab tab = PerkRig.RewardTab();
            tab.LoadData(quest);
            // The perk is set on the tab directly, standing for the player's pick in the reward
            // list.
            tab.PerkDataPermanent = Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.Haste);
            tab.ClaimReward();

            Assert.Equal(QuestData.QuestState.Returned, quest.MyState);
            // The MaxPassiveSkill reward raises the chosen perk to its maximum level.
            Assert.True(PlayerLogic.Player.MaxedPermanentPerkType(PerkDataPermanent.PermanentPerkType.Haste));
            AssertNoExceptions();
        }

        [Fact]
        public void QuestsAreMadeForCompletedLevelsWithDistinctPicksPerLetter()
        {
            // No saved quest here; quests are made only from the two completed levels.
            Level(null, "DungeonA3", "CaveA2");

            Assert.Equal(new[] { "DungeonA3", "CaveA2" }, QuestController.Quests.Select(q => q.MyLevelKey));
            // The two quests made differ in both objective and reward.
            Assert.NotEqual(QuestController.Quests[0].MyObjectiveType, QuestController.Quests[1].MyObjectiveType);
            Assert.NotEqual(QuestController.Quests[0].MyRewardType, QuestController.Quests[1].MyRewardType);
            // Divine Retribution is never a quest's reward.
            Assert.DoesNotContain(QuestController.Quests, q => q.MyRewardType == Reward.DivineRetribution);
            AssertNoExceptions();
        }

        [Theory]
        [InlineData(Objective.NoDamage, QuestData.QuestState.Completed)]
        [InlineData(Objective.Parries, QuestData.QuestState.Failed)]
        public void LeavingTheLevelEndsTheQuest(Objective objective, QuestData.QuestState state)
        {
            Level(new QuestData("DungeonA2", objective, Reward.GoldEssence));
            Enter("DungeonA2");
            Engine.Step();

            // Called here as leaving the level would, while the quest is still running.
            QuestController.EndLevelQuest();

            Assert.Equal(state, QuestController.Quests[0].MyState);
            // A quest ended once is not started again.
            Enter("DungeonA2");
            // Entering again leaves the ended state as it was.
            Assert.Equal(state, QuestController.Quests[0].MyState);
        }

        [Fact]
        public void AKillQuestInALevelOfTooFewEnemiesFailsAtOnce()
        {
            Level(new QuestData("DungeonA2", Objective.KillEnemies, Reward.GoldEssence));

            // No engine step runs after Enter, so the failure happens inside ActivateQuest itself.
            Enter("DungeonA2");

            Assert.Equal(QuestData.QuestState.Failed, QuestController.Quests[0].MyState);
            // A failed kill quest also resets the active objective to None.
            Assert.Equal(Objective.None, QuestController.ActiveQuestObjective);
            AssertNoExceptions();
        }

        /// <summary>
        /// A run entered into generated level A1 (its rooms with or without enemies), whose quest has
        /// the objective given.
        /// </summary>
        private QuestData GeneratedLevel(Objective objective, bool enemies, out PlayerLogic.Player player)
        {
            // A full run is started with the quest already in its save, and the HUD is built with
            // PerkRig.Hud rather than PerkRig.Quests. The level's rooms come with or without
            // enemies, as asked.
            player = Tests.Run.RunRig.Run(save => save.QuestDatum.Add(new QuestData("DungeonA1", objective, Reward.GoldEssence)));
            hud = PerkRig.Hud();
            Tests.Run.RunRig.InDungeonA1(player, Tests.Run.RunRig.RoomLevel(enemies));
            return QuestController.Quests[0];
        }

        [Fact]
        public void AKillQuestInAGeneratedLevelAsksHalfItsEnemiesAndCountsKillsOfTheAttackAsked()
        {
            // The player is not needed in this test, so the out value is discarded.
            QuestData quest = GeneratedLevel(Objective.KillEnemies, true, out _);

            // Six enemies in the level: three to kill.
            Assert.Equal(QuestData.QuestState.Started, quest.MyState);
            // The counter starts at 3, half of the six enemies the level holds.
            Assert.Equal(3, QuestObjectiveHUD.ObjectiveCounter);
            Assert.StartsWith("3 enemies to kill", hud.HUDText.text);

            // The first room's three enemies, awake, stand on its one spawn point: the player's
            // attack of the kind asked records itself, then one blow kills all three.
            var enemies = Object.FindObjectOfType<DunGen.Dungeon>().MainPathTiles[0].GetComponent<RoomEventHandler>().EnemySpawner.AliveEnemies.ToArray();
            Engine.Run(70);
            // A combo action of the attack type the objective asks for is recorded first, so the
            // kills that follow count toward the quest.
            PlayerLogic.PlayerCombos.AddComboAction(new PlayerLogic.ComboAction { BaseAction = QuestObjectiveHUD.KillObjectiveType });
            // 100000 damage on one torso is meant to kill all three enemies at once, since they
            // share one spawn point.
            Tests.Enemies.EnemyHitTests.Strike(EnemyRig.Part(enemies[0], "Torso"), 100000);
            Engine.Step();

            // Three kills meet the counter of 3, so the quest completes and the HUD hides.
            Assert.All(enemies, e => Assert.True(e.IsDead));
            Assert.Equal(QuestData.QuestState.Completed, quest.MyState);
            Assert.False(hud.Root.activeSelf);
            AssertNoExceptions();
        }

        [Fact]
        public void ATimedPlateQuestsPlateInAGeneratedLevelStartsItsCountdownWhoseEndCompletesTheQuest()
        {
            QuestData quest = GeneratedLevel(Objective.TimedFloorPlateEvent, false, out PlayerLogic.Player player);
            // Of all plates in the level, exactly one is expected to be marked as the quest's
            // objective.
            FloorPlate plate = Assert.Single(Object.FindObjectsOfType<FloorPlate>(), p => p.QuestObjective);

            // The player is moved onto the plate through the character motor instead of walking
            // there.
            player.GetComponent<KinematicCharacterController.KinematicCharacterMotor>().SetPosition(plate.transform.position);
            Engine.Step();

            Assert.Equal(QuestData.QuestState.Started, quest.MyState);
            // Stepping on the plate starts an arena, and the HUD turns into a countdown.
            Assert.True(GameSession.ArenaInProgress);
            Assert.EndsWith(" seconds remaining", hud.HUDText.text);
            // Waits at most 2400 steps for the countdown to run out and complete the quest.
            Assert.True(Host.StepUntil(() => quest.MyState == QuestData.QuestState.Completed, 60 * 40));
            AssertNoExceptions();
        }

        /// <summary>
        /// A run with a parry quest for A1, entered into generated level A1 of bare tiles (two
        /// doorways, no RoomEventHandler); the goal tile holds a second transition when asked, and
        /// the branch off the start tile is the given number of tiles long.
        /// </summary>
        private static QuestData BareLevel(bool goalTransition, int branchTiles)
        {
            // Same saved parry quest as GeneratedLevel, but the level content is made of bare
            // tiles.
            PlayerLogic.Player player = Tests.Run.RunRig.Run(save => save.QuestDatum.Add(new QuestData("DungeonA1", Objective.Parries, Reward.GoldEssence)));
            Tests.Run.RunRig.InDungeonA1(player, go =>
            {
                Tests.Run.RunRig.LevelContent(go, t =>
                {
                    // Each tile gets two doorways, at z -5 and z 5, each facing away from the
                    // centre, so tiles can join front to back.
                    foreach (float z in new[] { -5f, 5f })
                    {
                        Transform doorway = Host.Child(t, "Doorway", typeof(DunGen.Doorway)).transform;
                        doorway.localPosition = new Vector3(0f, 0f, z);
                        doorway.forward = new Vector3(0f, 0f, z);
                    }
                    // Only the tile named GoalTile gets the extra transition, and only when asked.
                    if (goalTransition && t.name == "GoalTile") Host.Child(t, "LevelTransition", typeof(LevelTransition));
                });
                // The first branch's tile list is padded with copies of its first entry until it
                // holds branchTiles entries; with 2 that makes two adjacent branch tiles.
                var branch = go.GetComponentInChildren<DunGen.RuntimeDungeon>(true).Generator.DungeonFlow.Branches[0].Tiles;
                while (branch.Count < branchTiles) branch.Add(branch[0]);
            });
            return QuestController.Quests[0];
        }

        [Fact]
        public void AGeneratedLevelWhoseGoalTileHoldsTheTransitionOfItsLastKeyStillStartsItsQuest()
        {
            // Two transitions for the area's two keys: the goal tile's empties the key queue.
            QuestData quest = BareLevel(true, 1);

            // The goal tile's transition takes the last key, yet the quest still starts with
            // parries as the active objective.
            Assert.Equal(QuestData.QuestState.Started, quest.MyState);
            Assert.Equal(Objective.Parries, QuestController.ActiveQuestObjective);
            AssertNoExceptions();
        }

        [Fact]
        public void AGeneratedLevelWithTwoAdjacentBranchTilesWithoutRoomsIsSetUpAndStartsItsQuest()
        {
            // No goal transition here; only the branch length of two is tested.
            QuestData quest = BareLevel(false, 2);

            Assert.Equal(QuestData.QuestState.Started, quest.MyState);
            AssertNoExceptions();
        }

        [Fact]
        public void AGoldRewardPaysTheAmountSetOnActivation()
        {
            // A NoDamage quest ended at once finishes Completed, which leaves a gold quest ready
            // to claim.
            Level(new QuestData("DungeonA2", Objective.NoDamage, Reward.GoldEssence));
            Enter("DungeonA2");
            QuestController.EndLevelQuest();
            QuestData quest = QuestController.Quests[0];
            // Essence starts at zero, so after the claim it equals the reward amount exactly.
            PlayerLogic.PlayerInventory.Essence = 0;

            QuestRewardTab tab = PerkRig.RewardTab();
            tab.LoadData(quest);
            tab.ClaimReward();

            // The amount was fixed when Enter activated the quest, so it is already positive at
            // claim time.
            Assert.True(quest.RewardAmount > 0);
            Assert.Equal(quest.RewardAmount, PlayerLogic.PlayerInventory.Essence);
            Assert.Equal(QuestData.QuestState.Returned, quest.MyState);
            AssertNoExceptions();
        }

        /// <summary>
        /// Set by HandIn; tests use it to check the quest reward indicator after a claim.
        /// </summary>
        private static QuestGiver helena;

        /// <summary>
        /// A run whose saved quest is completed, Helena and her dialogue window; the dialogue
        /// opened (as the use button on Helena does) and the quest's topic chosen.
        /// </summary>
        private static QuestRewardTab[] HandIn(Reward reward, System.Action<PlayerLogic.PlayerStats> held, System.Action<QuestData> level = null)
        {
            (level ?? (q => Level(q)))(new QuestData("DungeonA2", Objective.Parries, reward) { MyState = QuestData.QuestState.Completed });
            // Held items or perks are applied only after the scene exists, so the player's stats
            // are in place.
            held(PlayerLogic.Player.PlayerStats);
            DialogueUI dialogue = PerkRig.DialogueUI();
            helena = PerkRig.Helena();
            Engine.Step();
            // A completed, unclaimed quest makes the quest reward indicator show before any
            // dialogue starts.
            Assert.True(helena.QuestRewardIndicator.activeSelf);

            helena.StartDialogue();
            Assert.True(dialogue.CanvasRoot.activeSelf);
            // Exactly one dialogue tab carries quest data, and its topic text is the reward type's
            // name.
            DialogueTab questTab = dialogue.DialogueTabParent.GetComponentsInChildren<DialogueTab>().Single(t => t.QuestData != null);
            Assert.Equal(reward.ToString(), questTab.TopicText.text);
            questTab.ActivateTab(true);
            // Returns the reward tabs shown once the quest topic is chosen; how many there are
            // depends on the reward type.
            return dialogue.QuestRewardParent.GetComponentsInChildren<QuestRewardTab>();
        }

        [Fact]
        public void HelenaOffersACompletedQuestAndHandsInTheRewardChosen()
        {
            // With only Vigor held, the MaxPassiveSkill reward offers a single tab titled Vigor.
            QuestRewardTab reward = Assert.Single(HandIn(Reward.MaxPassiveSkill, stats => stats.PermanentPerkLevels[PerkDataPermanent.PermanentPerkType.Vigor] = 1));
            Assert.Equal("Vigor", reward.RewardTitle.text);

            reward.ClaimReward();

            Assert.Equal(QuestData.QuestState.Returned, QuestController.Quests[0].MyState);
            Assert.True(PlayerLogic.Player.MaxedPermanentPerkType(PerkDataPermanent.PermanentPerkType.Vigor));
            // Helena gains the objective's experience (Riposte: 50) and has no more reward to give.
            Assert.Equal(50, Global.MetaProgressData.HelenaQuestData.MyTotalExperience);
            // Once the reward is claimed, the quest reward indicator is hidden.
            Assert.False(helena.QuestRewardIndicator.activeSelf);
            AssertNoExceptions();
        }

        [Fact]
        public void ACurseRewardOffersTheUnpurgedCursesAndPurgesTheOneChosen()
        {
            // Two curses are held, the second already purged, so only EnemyCrit is offered as a
            // single tab.
            QuestRewardTab[] rewards = HandIn(Reward.RemoveCurse, stats =>
            {
                stats.ChallengeOrbPickUpDatum.Add(new ChallengeOrbs.ChallengeOrbPickUpData(PerkRig.Curse(ChallengeOrbs.ChallengeOrbData.ChallengeType.EnemyCrit), PerkRig.Boon(ChallengeOrbs.ChallengeBuffData.ChallengeBuff.LuckBoost), 10));
                stats.ChallengeOrbPickUpDatum.Add(new ChallengeOrbs.ChallengeOrbPickUpData(PerkRig.Curse(ChallengeOrbs.ChallengeOrbData.ChallengeType.FasterEnemies), PerkRig.Boon(ChallengeOrbs.ChallengeBuffData.ChallengeBuff.SpeedBoost), 10, true));
            });
            QuestRewardTab reward = Assert.Single(rewards);

            reward.ClaimReward();

            // Claiming purges the chosen curse, and the player no longer counts as holding it.
            Assert.False(PlayerLogic.Player.HasChallengeOrb(ChallengeOrbs.ChallengeOrbData.ChallengeType.EnemyCrit));
            Assert.Equal(QuestData.QuestState.Returned, QuestController.Quests[0].MyState);
            AssertNoExceptions();
        }

        [Fact]
        public void AWeaponUpgradeIsCraftedAtTheGraveyardAnvilAndTheOldWeaponBreaks()
        {
            // Captured from inside the level callback, so the test can read the anvil's platforms
            // after the claim.
            CraftingAnvil anvil = null;
            // The run's saved weapon: the class's own.
            QuestRewardTab[] rewards = HandIn(Reward.UpgradeWeapon, stats => PlayerLogic.PlayerWeaponController.PickUpStartingWeapon(), quest =>
            {
                // A full run with the quest saved replaces Level. The loot table holds only the
                // class's starting weapon, and the graveyard's craftingAnvil field is pointed at
                // the test anvil.
                PlayerLogic.Player player = Tests.Run.RunRig.Run(save => save.QuestDatum.Add(quest));
                RoomsRig.Singletons();
                RoomsRig.Loot(new GameObject[0], new[] { Global.PlayerClass.StartingWeapon.gameObject });
                anvil = PerkRig.Anvil();
                Host.Set(Tests.Run.RunRig.Graveyard(player), "craftingAnvil", anvil);
                Engine.Step();
            });
            // The equipped weapon is the one the reward tab is expected to name and to upgrade.
            WeaponPickUp held = PlayerLogic.PlayerWeaponController.EquippedWeaponContainer.WeaponPickUp;
            QuestRewardTab reward = Assert.Single(rewards);
            Assert.Equal(held.BaseName, reward.RewardTitle.text);

            reward.ClaimReward();
            // One frame lets the crafted weapon appear before it is searched for.
            Engine.Step();

            // One platform gets the same weapon, a godlike upgrade of the old one's stats.
            WeaponPickUp crafted = Assert.Single(Object.FindObjectsOfType<WeaponPickUp>(), w => w != held);
            Assert.Equal(held.BaseName, crafted.BaseName);
            Assert.Equal(ItemStats.ItemRarity.Godlike, crafted.ItemStats.MyItemRarity);
            Assert.True(crafted.ItemLevel > held.ItemLevel);
            // The crafted weapon lies 0.05 above one of the anvil's item platforms.
            Assert.Contains(crafted.transform.position, Host.Get<Transform[]>(anvil, "itemPlatformTransforms").Select(t => t.position + Vector3.up * 0.05f));
            // The old weapon's durability is set to 0 when the upgrade is crafted.
            Assert.Equal(0, held.DurabilityStats.CurrentDurability);
            Assert.Equal(QuestData.QuestState.Returned, QuestController.Quests[0].MyState);
            AssertNoExceptions();
        }

        [Fact]
        public void OnlyCompletedQuestsOfTheLastRunAreCarriedIntoTheNext()
        {
            // One quest is in the Completed state and one in the Returned state; only the
            // Completed one should reach the session's quest list.
            GameRig.Global();
            Global.ActiveProgressData.CompletedQuestsData.Add(new QuestData(null, Objective.None, Reward.GoldEssence) { MyState = QuestData.QuestState.Completed });
            Global.ActiveProgressData.CompletedQuestsData.Add(new QuestData(null, Objective.None, Reward.RareArmor) { MyState = QuestData.QuestState.Returned });
            GameRig.Session();
            PerkRig.Quests();

            Assert.Equal(Reward.GoldEssence, Assert.Single(QuestController.Quests).MyRewardType);
            // Loading the quests also empties the completed list, so they are not carried again.
            Assert.Empty(Global.ActiveProgressData.CompletedQuestsData);
        }
    }
}
