/*
 * Plays through the Maw of Sin ending. With three areas completed the maw portal opens, the boss
 * arena trigger marks the maw completed and enables the end trigger, and that trigger shows the
 * story pages before the victory game over. Page turns are driven by pressing and releasing
 * UI/NextPage with frame waits in between.
 */
using SceneLogic;
using UnityEngine;
using Xunit;

namespace Tests.Run
{
    public class MawTests : GameTest
    {
        [Fact]
        public void TheMawsBossArenaSavesTheMawAndItsLiftShowsTheEndBookThenTheVictory()
        {
            var player = RunRig.Run(save => save.AreasCompleted = 3);
            var books = RunRig.StoryBooks();
            var gameOver = PlayerRig.GameOver();
            RunRig.Graveyard(player, maw: RunRig.MawContent);
            // Waits for both the maw wrapper and the level content, because the maw portal effect
            // is checked next.
            Assert.True(Host.StepUntil(() => MawLoadWrapper.Exists && LevelGeneratorLoadWrapper.ContentActive));
            Engine.Step();
            Assert.True(RunRig.Shown("MawPortalFx"));

            RunRig.Portal("MawPortal").UnityEvent_GoThroughPortal();
            Engine.Run(3);
            Assert.False(GraveyardController.Active);
            Assert.True(MawLoadWrapper.ContentActive);
            Assert.Equal(new Vector3(150f, 0.5f, 0.25f), player.transform.position);
            Assert.Same(RunRig.Key("MawOfSin"), GameSession.CurrentLevelProgressKey);

            // The arena trigger is called directly with the player's collider.
            GameObject.Find("BossArena").GetComponent<ArenaTrigger>().OnTriggerEnter(player.GetComponent<Collider>());
            Engine.Step();
            Assert.True(LevelProgressData.CompletedLevel(RunRig.Key("MawOfSin")));
            Assert.True(GameObject.Find("EndTrigger").GetComponent<Collider>().enabled);
            Assert.True(GameObject.Find("ReturnTutorial").activeSelf);

            Object.FindObjectOfType<EndOfGameTrigger>().OnTriggerEnter(player.GetComponent<Collider>());
            // The first page may take many frames to appear, so up to 1200 steps are allowed; by
            // then the player sits at (200, 50, 0) with inputs disabled.
            Assert.True(Host.StepUntil(() => books.StoryText.text == "The end.", 1200));
            Assert.Equal(new Vector3(200f, 50f, 0f), player.transform.position);
            Assert.False(InputManager.InputsEnabled);

            Engine.Run(70);
            Global.GameInput.FindAction("UI/NextPage").Press();
            Engine.Step();
            Assert.Equal("Truly.", books.StoryText.text);

            // Past the last page the text fades and the victory game over opens.
            Global.GameInput.FindAction("UI/NextPage").Release();
            // After the release, 70 more frames pass, so the following press is a fresh one.
            Engine.Run(70);
            Global.GameInput.FindAction("UI/NextPage").Press();
            Assert.True(Host.StepUntil(() => UI.GameOverUI.Active, 300));
            Assert.Equal("Absolution", Host.Get<TMPro.TextMeshProUGUI>(gameOver, "headerText").text);
            // The victory adds one to the active progress data's victory count, and the session
            // save stays valid.
            Assert.Equal(1, Global.ActiveProgressData.Victories);
            Assert.True(Global.SessionProgressData.IsValid);
            AssertNoExceptions();
        }
    }
}
