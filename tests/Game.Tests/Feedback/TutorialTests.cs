/*
 * Tests two pieces of the tutorial UI. TutorialController turns its child prompts on or off
 * according to a PlayerPrefs string. A TutorialPrompt, when activated, fills the
 * ContextController's display, action text and button prompt with one of its tutorials.
 */
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Tests.Feedback
{
    public class TutorialTests : GameTest
    {
        [Theory]
        [InlineData(null, true)]
        [InlineData("False", true)]
        [InlineData("false", false)]
        public void The_tutorials_show_unless_the_preference_says_false(string preference, bool shown)
        {
            if (preference != null)
            {
                PlayerPrefs.SetString(TutorialController.TutorialKey, preference);
            }
            GameObject tutorials = Host.Build("Tutorials", go =>
            {
                go.AddComponent<TutorialController>();
                Host.Child(go, "DodgePrompt");
                Host.Child(go, "BlockPrompt");
            });

            // One step lets the controller apply the preference to its children.
            Engine.Step();

            // The root stays active in every case, and each child's active state follows the
            // expected shown value.
            Assert.All(tutorials.GetComponentsInChildren<Transform>(true), t => Assert.Equal(shown || t == tutorials.transform, t.gameObject.activeSelf));
            AssertNoExceptions();
        }

        [Fact]
        public void A_prompt_shows_its_last_tutorial_when_no_unlock_is_met_with_its_action()
        {
            GameRig.Global();
            ContextController context = PlayerRig.Context();
            InputActionReference block = InputActionReference.Create(PlayerRig.Action("Player/Block"));
            // Two tutorials are given and none has its unlock met here, so the second one, Block,
            // is the one expected on screen.
            TutorialPrompt prompt = Host.Build("BlockPrompt", go => Host.Add<TutorialPrompt>(go,
                ("tutorialDatum", new[]
                {
                    new TutorialData { TutorialText = "Parry", TutorialDescription = "Block just before a hit." },
                    new TutorialData { TutorialText = "Block", TutorialDescription = "Hold to block." },
                }),
                ("inputActionReference", block))).GetComponent<TutorialPrompt>();

            // Activate is called directly with no engine step, so the display is filled
            // synchronously.
            prompt.Activate();

            ContextDisplay display = Host.Get<ContextDisplay>(context, "primaryContextDisplay");
            Assert.True(display.gameObject.activeSelf);
            // Only containment is checked, so the name text may hold more than the tutorial's
            // text.
            Assert.Contains("Block", Host.Get<TextMeshProUGUI>(display, "nameAndLevelText").text);
            Assert.Equal("Block", Host.Get<TextMeshProUGUI>(context, "actionText").text);
            // The button prompt appears because this prompt carries an input action reference.
            Assert.True(Host.Get<ButtonPrompt>(context, "buttonPrompt").gameObject.activeSelf);
            AssertNoExceptions();
        }
    }
}
