// Stand-in for the Unity engine: the legacy Input class; nothing is pressed unless the host says so with the stand-in-only SetKey/SetMouseButton/SetAxis/mousePosition.
using System.Collections.Generic;

namespace UnityEngine
{

    public static class Input
    {
        /// <summary>A key's state: held, and the frames on which it went down or up.</summary>
        private sealed class KeyState
        {
            public bool Held;
            public Edge Down;
            public Edge Up;
        }

        /// <summary>
        /// An edge (press or release) counts for one frame: the frame on which it is first read,
        /// if that is the frame it was set in or the next one (a host sets keys between frames).
        /// </summary>
        private sealed class Edge
        {
            public int SetFrame = int.MinValue;
            public int SeenFrame = int.MinValue;

            public void Mark()
            {
                SetFrame = Time.frameCount;
                SeenFrame = int.MinValue;
            }

            public bool Read()
            {
                int now = Time.frameCount;
                if (SetFrame == int.MinValue) return false;
                if (SeenFrame != int.MinValue) return SeenFrame == now;
                if (now == SetFrame || now == SetFrame + 1)
                {
                    SeenFrame = now;
                    return true;
                }
                return false;
            }
        }

        private static readonly Dictionary<KeyCode, KeyState> keys = new Dictionary<KeyCode, KeyState>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        /// <summary>Settable in the stand-in (the host's pointer).</summary>
        public static Vector3 mousePosition { get; set; }

        private static KeyState State(KeyCode key)
        {
            if (!keys.TryGetValue(key, out KeyState s))
            {
                s = new KeyState { Down = new Edge(), Up = new Edge() };
                keys[key] = s;
            }
            return s;
        }

        /// <summary>Stand-in only: presses (true) or releases (false) a key now.</summary>
        public static void SetKey(KeyCode key, bool down)
        {
            KeyState s = State(key);
            if (s.Held == down) return;
            s.Held = down;
            if (down) s.Down.Mark();
            else s.Up.Mark();
        }

        public static bool GetKey(KeyCode key) => keys.TryGetValue(key, out KeyState s) && s.Held;
        public static bool GetKeyDown(KeyCode key) => keys.TryGetValue(key, out KeyState s) && s.Down.Read();
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0f;
    }
}
