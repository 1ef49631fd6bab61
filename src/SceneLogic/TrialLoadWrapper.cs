using UnityEngine;

namespace SceneLogic
{
    public class TrialLoadWrapper : SceneLoadWrapper<TrialLoadWrapper>
    {
        public static void Load()
        {
            // Loads without a transition, and the content root starts inactive.
            Load(new LoadOptions
            {
                SceneName = "TrialOfResolve"
            });
        }
    }
}
