// Stand-in for DunGen: the generator; Generate() instantiates the flow's tiles in order under Root, joins their doorways, fills the Dungeon's tile lists, runs the post-process steps and reports PostProcessing then Complete.
using System;
using System.Collections.Generic;
using System.Linq;
using DunGen.Graph;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DunGen
{
    [Serializable]
    public class DungeonGenerator
    {
        private sealed class PostProcessStep
        {
            public Action<DungeonGenerator> Callback;
            public int Priority;
            public PostProcessPhase Phase;
        }

        private static long generationCounter;

        public DungeonFlow DungeonFlow;
        public float LengthMultiplier = 1f;
        public GameObject Root;

        private readonly List<PostProcessStep> postProcessSteps = new List<PostProcessStep>();

        public event GenerationStatusDelegate OnGenerationStatusChanged;

        public GenerationStatus Status { get; private set; } = GenerationStatus.NotStarted;
        public Dungeon CurrentDungeon { get; private set; }
        public bool IsAnalysis { get; set; }

        /// <summary>Stand-in only: rises with each completed generation, so the newest dungeon can be told apart.</summary>
        internal long GenerationNumber { get; private set; }

        public void RegisterPostProcessStep(Action<DungeonGenerator> postProcessCallback, int priority = 0, PostProcessPhase phase = PostProcessPhase.AfterBuiltIn)
        {
            postProcessSteps.Add(new PostProcessStep { Callback = postProcessCallback, Priority = priority, Phase = phase });
        }

        public void UnregisterPostProcessStep(Action<DungeonGenerator> postProcessCallback)
        {
            postProcessSteps.RemoveAll(step => step.Callback == postProcessCallback);
        }

        /// <summary>
        /// Unlike DunGen, which picks tiles at random and retries when a layout fails, this stub
        /// places the listed prefabs in fixed order with no overlap check. It reports only
        /// PostProcessing, then Complete (or Failed), and skips the earlier statuses such as
        /// MainPath and Branching that DunGen raises.
        /// </summary>
        public bool Generate()
        {
            if (DungeonFlow == null || DungeonFlow.MainPathTiles.Count == 0)
            {
                ChangeStatus(GenerationStatus.Failed);
                return false;
            }

            if (Root == null)
            {
                Root = new GameObject("Dungeon Root");
            }

            if (CurrentDungeon != null)
            {
                Object.DestroyImmediate(CurrentDungeon.gameObject);
            }

            var dungeonObject = new GameObject("Dungeon");
            dungeonObject.transform.SetParent(Root.transform, false);
            CurrentDungeon = dungeonObject.AddComponent<Dungeon>();

            var mainPath = new List<Tile>();
            List<GameObject> mainPrefabs = MainPathPrefabs();
            for (int i = 0; i < mainPrefabs.Count; i++)
            {
                Tile tile = PlaceTile(mainPrefabs[i], i == 0 ? null : mainPath[i - 1], Vector3.forward, true);
                tile.Placement.IsOnMainPath = true;
                tile.Placement.PathDepth = i;
                tile.Placement.NormalizedPathDepth = mainPrefabs.Count > 1 ? i / (float)(mainPrefabs.Count - 1) : 0f;
                mainPath.Add(tile);
            }

            var branchPath = new List<Tile>();
            foreach (DungeonFlow.Branch branch in DungeonFlow.Branches)
            {
                Tile previous = mainPath[Mathf.Clamp(branch.MainPathIndex, 0, mainPath.Count - 1)];
                for (int i = 0; i < branch.Tiles.Count; i++)
                {
                    Tile tile = PlaceTile(branch.Tiles[i], previous, Vector3.right, false);
                    tile.Placement.IsOnMainPath = false;
                    tile.Placement.PathDepth = previous.Placement.PathDepth;
                    tile.Placement.NormalizedPathDepth = previous.Placement.NormalizedPathDepth;
                    tile.Placement.BranchDepth = i;
                    tile.Placement.NormalizedBranchDepth = branch.Tiles.Count > 1 ? i / (float)(branch.Tiles.Count - 1) : 0f;
                    branchPath.Add(tile);
                    previous = tile;
                }
            }

            CurrentDungeon.SetTiles(mainPath, branchPath);

            ChangeStatus(GenerationStatus.PostProcessing);
            RunPostProcessSteps(PostProcessPhase.BeforeBuiltIn);
            // DunGen runs its built-in post-processing between the BeforeBuiltIn and AfterBuiltIn
            // phases. This stub runs none, so only the callbacks registered here fire.
            RunPostProcessSteps(PostProcessPhase.AfterBuiltIn);

            GenerationNumber = ++generationCounter;
            ChangeStatus(GenerationStatus.Complete);
            return true;
        }

        /// <summary>The flow's main path lengthened by LengthMultiplier: the node tiles stay once, and the extra tiles are dealt in turn to the line tiles, each copy beside its own.</summary>
        private List<GameObject> MainPathPrefabs()
        {
            List<GameObject> tiles = DungeonFlow.MainPathTiles;
            // For example, take 5 main-path prefabs, two of them line tiles, with LengthMultiplier
            // 1.6: extra = round(8) - 5 = 3. The first line tile takes i = 0 and 2 (two copies)
            // and the second takes i = 1 (one copy), giving 8 tiles. A multiplier below 1 makes
            // extra negative, which removes nothing.
            int extra = (int)Math.Round(tiles.Count * LengthMultiplier) - tiles.Count;
            int lines = tiles.Count(DungeonFlow.LineTiles.Contains);
            var result = new List<GameObject>();
            int line = 0;
            foreach (GameObject tile in tiles)
            {
                result.Add(tile);
                if (!DungeonFlow.LineTiles.Contains(tile))
                {
                    continue;
                }
                for (int i = line++; i < extra; i += lines)
                {
                    result.Add(tile);
                }
            }
            return result;
        }

        /// <summary>
        /// Instantiates a tile under the dungeon and, when there is a previous tile, joins the previous tile's
        /// first free doorway to the new tile's first doorway (turned to face it and moved onto it); without
        /// doorways the tile is set beside the previous one along fallbackDirection.
        /// </summary>
        private Tile PlaceTile(GameObject prefab, Tile previous, Vector3 fallbackDirection, bool mainPath)
        {
            GameObject instance = Object.Instantiate(prefab, CurrentDungeon.transform);
            instance.name = prefab.name;
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localRotation = Quaternion.identity;

            Tile tile = instance.GetComponent<Tile>();
            if (tile == null)
            {
                tile = instance.AddComponent<Tile>();
            }

            tile.Dungeon = CurrentDungeon;
            tile.Placement = new TilePlacementData();
            tile.AllDoorways = new List<Doorway>(instance.GetComponentsInChildren<Doorway>(true));
            tile.UsedDoorways = new List<Doorway>();
            tile.Entrance = null;
            tile.Exit = null;
            foreach (Doorway doorway in tile.AllDoorways)
            {
                doorway.Tile = tile;
                doorway.ConnectedDoorway = null;
            }

            if (previous != null)
            {
                Doorway previousDoorway = previous.AllDoorways.FirstOrDefault(d => !previous.UsedDoorways.Contains(d));
                Doorway entrance = tile.AllDoorways.FirstOrDefault();
                if (previousDoorway != null && entrance != null)
                {
                    Vector3 target = -previousDoorway.transform.forward;
                    Vector3 current = entrance.transform.forward;
                    float yaw = (Mathf.Atan2(target.x, target.z) - Mathf.Atan2(current.x, current.z)) * Mathf.Rad2Deg;
                    instance.transform.rotation = Quaternion.Euler(0f, yaw, 0f) * instance.transform.rotation;
                    instance.transform.position += previousDoorway.transform.position - entrance.transform.position;

                    previousDoorway.ConnectedDoorway = entrance;
                    entrance.ConnectedDoorway = previousDoorway;
                    previous.UsedDoorways.Add(previousDoorway);
                    tile.UsedDoorways.Add(entrance);
                    tile.Entrance = entrance;
                    if (mainPath || previous.Placement.IsOnMainPath == false)
                    {
                        previous.Exit = previousDoorway;
                    }
                }
                else
                {
                    Bounds previousBounds = previous.Placement.Bounds;
                    Bounds ownBounds = tile.CalculateBounds();
                    Vector3 axis = new Vector3(Mathf.Abs(fallbackDirection.x), Mathf.Abs(fallbackDirection.y), Mathf.Abs(fallbackDirection.z));
                    float distance = Vector3.Dot(axis, previousBounds.extents) + Vector3.Dot(axis, ownBounds.extents);
                    Vector3 offset = previousBounds.center + fallbackDirection * distance - ownBounds.center;
                    offset.y = 0f;
                    instance.transform.position += offset;
                }
            }

            tile.Placement.Bounds = tile.CalculateBounds();
            return tile;
        }

        private void RunPostProcessSteps(PostProcessPhase phase)
        {
            foreach (PostProcessStep step in postProcessSteps.Where(s => s.Phase == phase).OrderBy(s => s.Priority).ToList())
            {
                step.Callback(this);
            }
        }

        private void ChangeStatus(GenerationStatus status)
        {
            Status = status;
            OnGenerationStatusChanged?.Invoke(this, status);
        }
    }
}
