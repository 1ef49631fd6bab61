/*
 * Loads the MainMenu scene with a fade as the active scene; before loading it clears four other
 * wrapped scenes, restores time settings, resets track players and calls Global.LoadGameData.
 */
using UnityEngine;

namespace SceneLogic
{
    public class MainMenuLoadWrapper : SceneLoadWrapper<MainMenuLoadWrapper>
    {
        public static void Load()
        {
            void OnLoadStart()
            {
                TrialLoadWrapper.DestroyContent();
                MawLoadWrapper.DestroyContent();
                LevelGeneratorLoadWrapper.DestroyContent();
                GraveyardLoadWrapper.DestroyContent();

                Time.timeScale = 1.0f;
                // A physics step of 0.0133 s is roughly 75 steps per second.
                Time.fixedDeltaTime = 0.0133f;
                TrackPlayer.ResetTrackPlayers();
                Global.LoadGameData();
            }

            Load(new LoadOptions
            {
                SceneName = "MainMenu",
                StartActive = true,
                ShowTransition = true,
                SetAsActiveScene = true,
                LoadStartCallback = OnLoadStart
            });
        }
    }
}
