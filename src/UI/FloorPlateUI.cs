/*
 * Tracks progress as a row of floor-plate blocks. Initialize hides all blocks and shows the first
 * max, TriggerFloorPlate brightens the next unactivated block, and PlayFinishedAnimation starts
 * the animator on every activated one. Activate only shows or hides the root, leaving block state
 * as is.
 */
using UnityEngine;

namespace UI
{
    public class FloorPlateUI : ProtectedSingletonBehavior<FloorPlateUI>
    {
        [SerializeField]
        private GameObject root;
        
        [SerializeField]
        private FloorPlateBlock[] floorPlateBlocks;

        public static void Initialize(int max)
        {
            if ((bool) Instance)
            {
                Instance.DoInitialize(max);
            }
        }

        private void DoInitialize(int max)
        {
            DeactivateAll();
            
            for (var i = 0; i < max; i++)
            {
                // Stops once max exceeds the array; for example, max 5 with 3 blocks shows all 3.
                if (i > floorPlateBlocks.Length - 1) return;

                floorPlateBlocks[i].Show();
            }
        }
        
        public static void Activate(bool activate)
        {
            if ((bool) Instance)
            {
                Instance.root.SetActive(activate);
            }
        }

        public static void DeactivateAll()
        {
            if ((bool) Instance)
            {
                Instance.DoDeactivateAll();
            }
        }

        private void DoDeactivateAll()
        {
            foreach (var floorPlateBlock in floorPlateBlocks)
            {
                floorPlateBlock.Hide();
            }
        }

        public static void TriggerFloorPlate()
        {
            if ((bool) Instance)
            {
                Instance.DoTriggerFloorPlate();
            }
        }

        private void DoTriggerFloorPlate()
        {
            foreach (var floorPlateBlock in floorPlateBlocks)
            {
                // Takes the first unactivated block in array order; if that block is hidden, its
                // Activate returns false and nothing else is tried. With 3 of 5 blocks shown, a
                // fourth trigger reaches the hidden block at index 3 and changes nothing.
                if (!floorPlateBlock.Activated)
                {
                    floorPlateBlock.Activate();
                    return;
                }
            }
        }

        public static void PlayFinishedAnimation()
        {
            if ((bool) Instance)
            {
                Instance.DoPlayFinishedAnimation();
            }
        }

        private void DoPlayFinishedAnimation()
        {
            foreach (var floorPlateBlock in floorPlateBlocks)
            {
                if (floorPlateBlock.Activated) floorPlateBlock.Animate();
            }
        }
    }
}
