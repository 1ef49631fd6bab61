/*
 * Loads the LevelGenerator scene additively with its content active, with no fade and no change of
 * active scene.
 */
using UnityEngine;

namespace SceneLogic
{
    public class LevelGeneratorLoadWrapper : SceneLoadWrapper<LevelGeneratorLoadWrapper>
    {
        public static void Load()
        {
            Load(new LoadOptions
            {
                SceneName = "LevelGenerator",
                StartActive = true
            });
        }
    }
}
