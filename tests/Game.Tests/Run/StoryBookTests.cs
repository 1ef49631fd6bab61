/*
 * Checks the story book shown on entering the graveyard. Player input stays off while the book is
 * up and comes back once it is skipped. With the skip preference saved, the book is passed over.
 */
using SceneLogic;
using UnityEngine;
using Xunit;

namespace Tests.Run
{
    public class StoryBookTests : GameTest
    {
        [Fact]
        public void EnteringTheGraveyardShowsARandomBookBeforeGameplayAndSkipStartsIt()
        {
            var player = RunRig.Run();
            var books = RunRig.StoryBooks();
            var book = RunRig.Asset<StoryBook>("Omen");
            book.ChapterPages = new[] { "An omen.", "Another." };
            books.RandomStoryBooks = new[] { book };
            RunRig.Graveyard(player);

            // The first of the book's two pages is the first text to appear.
            Assert.True(Host.StepUntil(() => books.StoryText.text == "An omen."));
            Assert.False(InputManager.InputsEnabled);

            Global.GameInput.FindAction("UI/Skip").Press();
            Engine.Step();

            Assert.True(InputManager.InputsEnabled);
            AssertNoExceptions();
        }

        [Fact]
        public void TheSkipStoryPreferenceGoesStraightToGameplay()
        {
            // Saved before the run and the graveyard are built, so the preference is already in
            // place when the graveyard starts.
            PlayerPrefs.SetString("Skip Story", "true");
            var player = RunRig.Run();
            var books = RunRig.StoryBooks();
            books.RandomStoryBooks = new[] { RunRig.Asset<StoryBook>("Omen") };
            RunRig.Graveyard(player);

            Assert.True(Host.StepUntil(() => LevelGeneratorLoadWrapper.ContentActive));
            Assert.True(InputManager.InputsEnabled);
            // The story text was never set, so no book was shown.
            Assert.Equal(string.Empty, books.StoryText.text);
        }
    }
}
