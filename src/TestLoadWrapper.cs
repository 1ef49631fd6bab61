/*
 * Wrapper for a test scene. It reports whether that scene is present and activates its scene root
 * once Global runs its after-awake callbacks.
 */
using UnityEngine;
using SceneLogic;

public class TestLoadWrapper : SceneLoadWrapper<TestLoadWrapper>
{
    public static bool SceneIsActive()
    {
        // Falls back to a scene search when Instance is not set; the found object converts to bool
        // through Unity's null check.
        if (Instance) return true;

        return FindObjectOfType<TestLoadWrapper>();
    }

    protected override void ProcessAwake()
    {
        Global.DoAfterAwake(DoActivateSceneRoot);

        void DoActivateSceneRoot()
        {
            SceneLoadWrapper<TestLoadWrapper>.ActivateSceneRoot(true);
        }
    }

}
