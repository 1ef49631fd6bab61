// Stand-in for the Unity engine: LayerMask, a 32-bit layer mask, with names from a fixed layer table (Unity's builtins and the game's layers).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        // The project's layers: Unity's builtins at 0, 1, 2, 4 and 5, the game's from 6 on.
        private static readonly string[] LayerNames =
        {
            "Default",                       // 0
            "TransparentFX",                 // 1
            "Ignore Raycast",                // 2
            "",                              // 3
            "Water",                         // 4
            "UI",                            // 5
            "Player",                        // 6
            "Enemy",                         // 7
            "Wall",                          // 8
            "Floor",                         // 9
            "Door",                          // 10
            "SolidDoor",                     // 11
            "Projectile",                    // 12
            "Interactive",                   // 13
            "Ignore Post-Processing",        // 14
            "Player Ignore Post-Processing", // 15
            "", "", "", "", "", "", "", "",  // 16..23
            "", "", "", "", "", "", "", "",  // 24..31
        };

        [SerializeField] private int m_Mask;

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        // The layer's index by name, or -1 when no layer has that name.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            for (int i = 0; i < LayerNames.Length; i++)
                if (LayerNames[i] == layerName) return i;
            return -1;
        }

        // The mask of the named layers; unknown names are skipped.
        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }

        public override string ToString() => m_Mask.ToString();
    }
}
