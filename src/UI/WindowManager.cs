/*
 * Keeps a stack of windows to close, with the most recently added one as current. Removal is
 * deferred: RemoveOverrideWindowToClose only records the window, and LateUpdate drops it. The
 * window therefore stays current for the rest of that frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI
{
    public class WindowManager : ProtectedSingletonBehavior<WindowManager>
    {
        private readonly List<GameObject> windowsToExit = new List<GameObject>();

        private GameObject windowToRemove = null;
        private bool updateWindow = false;

        /// <summary>
        /// Null when the stack is empty.
        /// </summary>
        public GameObject CurrentWindowToExit => windowsToExit.Count >= 1 ? windowsToExit[windowsToExit.Count - 1] : null;
        
        private void LateUpdate()
        {
            if (!windowToRemove)
            {
                return;
            }
            
            windowsToExit.Remove(windowToRemove);
            windowToRemove = null;
        }

        public static void AddOverrideWindowToClose(GameObject g)
        {
            if (Instance && Instance.windowsToExit.Contains(g) == false)
            {
                Instance.windowsToExit.Add(g);
            }
        }

        public static void RemoveOverrideWindowToClose(GameObject g)
        {
            if (Instance)
            {
                Instance.DoRemoveOverrideWindowToClose(g);
            }
        }

        /// <summary>
        /// If another removal is still pending, that window is removed now, so it is not lost when
        /// this one replaces it as pending.
        /// </summary>
        private void DoRemoveOverrideWindowToClose(GameObject g)
        {
            GameObject topWindow = windowToRemove;
            if (topWindow)
            {
                windowsToExit.Remove(topWindow);
            }

            windowToRemove = g;
        }

        public static bool IsCurrentOverrideWindow(GameObject g)
        {
            return Instance && Instance.CurrentWindowToExit == g;
        }

        /// <summary>
        /// Uses Unity's object truth test, so a destroyed window on top counts as no window.
        /// </summary>
        public static bool HasOverrideWindow()
        {
            return Instance && Instance.CurrentWindowToExit;
        }
    }
}
