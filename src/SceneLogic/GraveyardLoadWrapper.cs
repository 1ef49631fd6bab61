/*
 * Loads the Graveyard scene with a fade, shows its content at once and makes it the active scene.
 */
using UnityEngine;

namespace SceneLogic
{
    public class GraveyardLoadWrapper : SceneLoadWrapper<GraveyardLoadWrapper>
    {
        public static void Load()
        {
            // Runs just before loading, also when the scene already exists; it clears the content
            // of four other wrapped scenes and resets the track players.
            void ClearAuxiliarySceneContent()
            {
                MainMenuLoadWrapper.DestroyContent();
                LevelGeneratorLoadWrapper.DestroyContent();
                TrialLoadWrapper.DestroyContent();
                MawLoadWrapper.DestroyContent();
                TrackPlayer.ResetTrackPlayers();
            }

            Load(new LoadOptions
            {
                SceneName = "Graveyard",
                StartActive = true,
                ShowTransition = true,
                SetAsActiveScene = true,
                LoadStartCallback = ClearAuxiliarySceneContent
            });
        }
    }
}
