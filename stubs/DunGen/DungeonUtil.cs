// Stand-in for DunGen: its helper statics, door setup in a doorway and object bounds from renderers and colliders.
using UnityEngine;

namespace DunGen
{
    public static class DungeonUtil
    {
        /// <summary>Puts a Door on the object (if it has none) and ties it to the doorway and the doorway it is joined to.</summary>
        public static void AddAndSetupDoorComponent(Dungeon dungeon, GameObject doorPrefab, Doorway doorway)
        {
            Door door = doorPrefab.GetComponent<Door>();
            if (door == null)
            {
                door = doorPrefab.AddComponent<Door>();
            }

            door.Dungeon = dungeon;
            door.DoorwayA = doorway;
            door.TileA = doorway.Tile;
            door.DoorwayB = doorway.ConnectedDoorway;
            door.TileB = doorway.ConnectedDoorway != null ? doorway.ConnectedDoorway.Tile : null;
        }
    }

    public static class UnityUtil
    {
        /// <summary>
        /// World bounds enclosing the object's renderers and colliders (trigger colliders left out when asked);
        /// a zero box at the object's position when it has none. The stand-in has no sprite renderers, so
        /// ignoreSpriteRenderers changes nothing.
        /// </summary>
        public static Bounds CalculateObjectBounds(GameObject obj, bool includeInactive, bool ignoreSpriteRenderers, bool ignoreTriggerColliders = true)
        {
            var bounds = new Bounds(obj.transform.position, Vector3.zero);
            bool found = false;

            foreach (Renderer renderer in obj.GetComponentsInChildren<Renderer>(includeInactive))
            {
                Encapsulate(ref bounds, ref found, renderer.bounds);
            }

            foreach (Collider collider in obj.GetComponentsInChildren<Collider>(includeInactive))
            {
                if (ignoreTriggerColliders && collider.isTrigger)
                {
                    continue;
                }
                Encapsulate(ref bounds, ref found, collider.bounds);
            }

            return bounds;
        }

        private static void Encapsulate(ref Bounds bounds, ref bool found, Bounds other)
        {
            if (found)
            {
                bounds.Encapsulate(other);
            }
            else
            {
                bounds = other;
                found = true;
            }
        }
    }
}
