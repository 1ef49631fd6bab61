/*
 * Tests what happens when the player dies. The constructor builds Global, the session, a player
 * with a body and the game-over screen, then runs two frames. Claw swings an enemy hitbox of the
 * given damage, credited to Ghoul(Clone), into the player. Without a sin token, death opens the
 * game-over screen with the run's figures, records them and saves the experience; with one token,
 * the token is spent and the graveyard loads instead.
 */
using HitDetection;
using PlayerLogic;
using UI;
using UnityEngine;
using Xunit;

namespace Tests.Hits
{
    public class DeathTests : GameTest
    {
        private readonly PlayerLogic.Player player;

        public DeathTests()
        {
            GameRig.Global();
            GameRig.Session();
            player = PlayerRig.Build();
            PlayerRig.Body(player);
            PlayerRig.GameOver();
            Engine.Run(2);
        }

        private static void Claw(int damage)
        {
            HitboxActivator claw = HitRig.Attacker("Claw", damage);
            // The source is named Ghoul(Clone), while the stats line shows plain Ghoul, so the
            // clone suffix is dropped in the killed-by text.
            claw.SetHitSource(HitSource.Enemy, "Ghoul(Clone)");
            claw.enabled = true;
            HitRig.Sweep(claw.GetComponentInChildren<Hitbox>());
        }

        [Fact]
        public void Death_opens_the_game_over_screen_with_the_runs_figures()
        {
            int deaths = Global.ActiveProgressData.Deaths;
            int experience = Global.MetaProgressData.TotalExperience;
            // Five kills are set before the death, so they count as a new best and earn
            // experience.
            PlayerLogic.Player.TotalKills = 5;

            // 500 damage kills the player in a single hit.
            Claw(500);
            Assert.True(PlayerLogic.Player.IsDead);
            // The screen gets up to 120 frames to open.
            Assert.True(Host.StepUntil(() => GameOverUI.Active, 120));

            string stats = Host.Get<TMPro.TextMeshProUGUI>(Object.FindObjectOfType<GameOverUI>(), "stats").text;
            Assert.Contains("Killed by <color=red>Ghoul</color>", stats);
            Assert.Contains("Class: <color=yellow>" + Global.PlayerClass.name, stats);
            Assert.Contains("Kills: <color=yellow>5 <color=#50D0D0>(New Best!)", stats);
            Assert.Equal(deaths + 1, Global.ActiveProgressData.Deaths);
            Assert.Equal(5, Global.ActiveProgressData.HighestKills);
            // Two experience a kill, granted half a second after the screen opens, and saved.
            Assert.Equal(experience + 10, Global.MetaProgressData.TotalExperience);
            // Reading the file shows that the experience grant was also saved.
            Assert.Equal(experience + 10, SaveLoadFile.Load().MetaProgressData.TotalExperience);
            AssertNoExceptions();
        }

        [Fact]
        public void A_sin_token_saves_the_player_once()
        {
            // Registers the scenes so that the graveyard can be loaded by name.
            Boot.RegisterScenes();
            // The run's session, saved as on entering the level, holds one token.
            Global.SessionProgressData.SinTokens = 1;
            // The save's session slot is replaced with the live session holding the token, so
            // spending it can be read back from disk.
            GameSaveData save = SaveLoadFile.Load();
            save.Initialize();
            save.AllSessionProgressData[Global.SessionSaveSlotIndex] = Global.SessionProgressData;
            SaveLoadFile.Save(save);

            Claw(500);
            // Checked right after the hit: the token is already gone from the saved slot.
            Assert.Equal(0, SaveLoadFile.Load().AllSessionProgressData[Global.SessionSaveSlotIndex].SinTokens);

            // After the half-second fall of the camera, the graveyard loads instead of the game over.
            Assert.True(Host.StepUntil(() => UnityEngine.SceneManagement.SceneManager.GetSceneByName("Graveyard").isLoaded, 600));
            // The graveyard loads in place of the game-over screen, which never opens.
            Assert.False(GameOverUI.Active);
            AssertNoExceptions();
        }
    }
}
