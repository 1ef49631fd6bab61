/*
 * Loads the MawOfSin scene additively with no fade; its content is built but starts hidden under
 * an inactive root.
 */
using UnityEngine;

namespace SceneLogic
{
    public class MawLoadWrapper : SceneLoadWrapper<MawLoadWrapper>
    {
        public static void Load()
        {
            Load(new LoadOptions
            {
                SceneName = "MawOfSin"
            });
        }
    }
}
