// Stand-in for DunGen: adjacent room culling; tracks the tile its target stands in and keeps tiles up to AdjacentTileDepth doorways away visible (their lights on), the rest hidden.
using System.Collections.Generic;
using UnityEngine;

namespace DunGen
{
    public class AdjacentRoomCulling : MonoBehaviour
    {
        public int AdjacentTileDepth = 1;
        public bool IncludeDisabledComponents;

        /// <summary>The transform whose position picks the current tile; this object's transform when unset.</summary>
        public Transform TargetOverride;

        public Dictionary<Light, bool> OverrideLightVisibilities = new Dictionary<Light, bool>();

        public bool Ready { get; protected set; }

        protected List<Tile> allTiles = new List<Tile>();
        protected Dictionary<Tile, bool> tileVisibilities = new Dictionary<Tile, bool>();
        protected Dictionary<Tile, List<Light>> lightSources = new Dictionary<Tile, List<Light>>();
        protected Tile currentTile;
        protected Dungeon dungeon;
        protected bool dirty;

        private readonly List<DungeonGenerator> watchedGenerators = new List<DungeonGenerator>();

        /// <summary>
        /// Takes the newest complete dungeon of the active RuntimeDungeons, and follows their generators so a
        /// later generation replaces it.
        /// </summary>
        protected virtual void OnEnable()
        {
            UnwatchGenerators();
            DungeonGenerator newest = null;
            foreach (RuntimeDungeon runtimeDungeon in FindObjectsOfType<RuntimeDungeon>())
            {
                DungeonGenerator generator = runtimeDungeon.Generator;
                generator.OnGenerationStatusChanged += OnGenerationStatusChanged;
                watchedGenerators.Add(generator);
                if (generator.Status == GenerationStatus.Complete && generator.CurrentDungeon != null
                    && (newest == null || generator.GenerationNumber > newest.GenerationNumber))
                {
                    newest = generator;
                }
            }

            if (newest != null)
            {
                SetDungeon(newest.CurrentDungeon);
            }
        }

        protected virtual void OnDisable()
        {
            UnwatchGenerators();
            ClearDungeon();
        }

        private void UnwatchGenerators()
        {
            foreach (DungeonGenerator generator in watchedGenerators)
            {
                generator.OnGenerationStatusChanged -= OnGenerationStatusChanged;
            }
            watchedGenerators.Clear();
        }

        private void OnGenerationStatusChanged(DungeonGenerator generator, GenerationStatus status)
        {
            if (status == GenerationStatus.Complete)
            {
                SetDungeon(generator.CurrentDungeon);
            }
        }

        public virtual void SetDungeon(Dungeon newDungeon)
        {
            ClearDungeon();
            if (newDungeon == null)
            {
                return;
            }

            dungeon = newDungeon;
            allTiles.AddRange(newDungeon.AllTiles);
            foreach (Tile tile in allTiles)
            {
                var lights = new List<Light>();
                foreach (Light light in tile.GetComponentsInChildren<Light>(IncludeDisabledComponents))
                {
                    if (IncludeDisabledComponents || light.enabled)
                    {
                        lights.Add(light);
                    }
                }
                lightSources[tile] = lights;
                tileVisibilities[tile] = true;
            }

            Ready = true;
            dirty = true;
        }

        /// <summary>Shows every tile still standing and forgets the dungeon.</summary>
        protected virtual void ClearDungeon()
        {
            foreach (Tile tile in allTiles)
            {
                if (tile != null)
                {
                    SetTileVisibility(tile, true);
                }
            }

            allTiles.Clear();
            tileVisibilities.Clear();
            lightSources.Clear();
            dungeon = null;
            currentTile = null;
            Ready = false;
        }

        public bool IsTileVisible(Tile tile)
        {
            return tile != null && tileVisibilities.TryGetValue(tile, out bool visible) && visible;
        }

        private void LateUpdate()
        {
            if (!Ready)
            {
                return;
            }

            Tile tile = FindCurrentTile();
            if (tile != currentTile || dirty)
            {
                currentTile = tile;
                dirty = false;
                RefreshVisibility();
            }
        }

        /// <summary>The tile whose bounds hold the target, the current one first; null between tiles.</summary>
        private Tile FindCurrentTile()
        {
            Vector3 position = (TargetOverride != null ? TargetOverride : transform).position;
            if (currentTile != null && currentTile.Placement.Bounds.Contains(position))
            {
                return currentTile;
            }

            foreach (Tile tile in allTiles)
            {
                if (tile != null && tile.Placement.Bounds.Contains(position))
                {
                    return tile;
                }
            }

            return null;
        }

        /// <summary>
        /// Tiles within AdjacentTileDepth doorways of the current tile are visible, the others hidden; with no
        /// current tile every tile is visible.
        /// </summary>
        protected virtual void RefreshVisibility()
        {
            var visible = new HashSet<Tile>();
            if (currentTile != null)
            {
                var frontier = new List<Tile> { currentTile };
                visible.Add(currentTile);
                for (int depth = 0; depth < AdjacentTileDepth; depth++)
                {
                    var next = new List<Tile>();
                    foreach (Tile tile in frontier)
                    {
                        foreach (Tile adjacent in tile.GetAdjactedTiles())
                        {
                            if (visible.Add(adjacent))
                            {
                                next.Add(adjacent);
                            }
                        }
                    }
                    frontier = next;
                }
            }

            foreach (Tile tile in allTiles)
            {
                if (tile != null)
                {
                    SetTileVisibility(tile, currentTile == null || visible.Contains(tile));
                }
            }
        }

        /// <summary>
        /// This stub switches only the tile's lights and records its visibility; DunGen's version
        /// also enables or disables the renderers in the tile, so the tile's geometry is hidden as
        /// well.
        /// </summary>
        protected virtual void SetTileVisibility(Tile tile, bool visible)
        {
            tileVisibilities[tile] = visible;
            if (lightSources.TryGetValue(tile, out List<Light> lights))
            {
                foreach (Light light in lights)
                {
                    if (light != null)
                    {
                        light.enabled = OverrideLightVisibilities.TryGetValue(light, out bool overrideVisible) ? overrideVisible : visible;
                    }
                }
            }
        }
    }
}
