// Stand-in for DunGen: a placed room, with its placement data (depth, main path, bounds) and its doorways.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DunGen
{
    [Serializable]
    public class TilePlacementData
    {
        public int PathDepth;
        public float NormalizedPathDepth;
        public int BranchDepth;
        public float NormalizedBranchDepth;
        public bool IsOnMainPath;

        /// <summary>World-space bounds of the placed tile.</summary>
        public Bounds Bounds;
    }

    public class Tile : MonoBehaviour
    {
        /// <summary>When set, TileBoundsOverride (in the tile's local space) gives its bounds instead of its renderers and colliders.</summary>
        public bool OverrideAutomaticTileBounds;
        public Bounds TileBoundsOverride = new Bounds(Vector3.zero, Vector3.one);

        public TilePlacementData Placement = new TilePlacementData();
        public List<Doorway> AllDoorways = new List<Doorway>();
        public List<Doorway> UsedDoorways = new List<Doorway>();

        /// <summary>The doorway joined to the previous tile (lower depth), or null.</summary>
        public Doorway Entrance;

        /// <summary>The doorway joined to the next tile along the path, or null.</summary>
        public Doorway Exit;

        public Dungeon Dungeon { get; set; }

        public Bounds Bounds => Placement.Bounds;

        public Doorway GetEntranceDoorway() => Entrance;

        public Doorway GetExitDoorway() => Exit;

        /// <summary>The tiles joined to this one through its used doorways (DunGen's own spelling).</summary>
        public IEnumerable<Tile> GetAdjactedTiles()
        {
            return UsedDoorways.Where(d => d != null && d.ConnectedDoorway != null)
                               .Select(d => d.ConnectedDoorway.Tile)
                               .Where(t => t != null)
                               .Distinct()
                               .ToList();
        }

        /// <summary>World-space bounds of the tile as it stands: the override box, or its renderers and solid colliders.</summary>
        public Bounds CalculateBounds()
        {
            if (!OverrideAutomaticTileBounds)
            {
                return UnityUtil.CalculateObjectBounds(gameObject, true, false);
            }

            Vector3 c = TileBoundsOverride.center;
            Vector3 e = TileBoundsOverride.extents;
            var bounds = new Bounds(transform.TransformPoint(c), Vector3.zero);
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                bounds.Encapsulate(transform.TransformPoint(c + corner));
            }
            return bounds;
        }
    }
}
