/*
 * Conditional trigger that starts an arena event in the room tile the player stands in, at most
 * spawnLimit times. It acts only when no arena is running and the tile has a RoomEventHandler with
 * an enemy spawner.
 */
using UnityEngine;
using PlayerLogic;

public class SpawnArena : ConditionalBehaviour
{
    [SerializeField] private int spawnLimit = 3;
    
    private int arenasSpawned = 0;
    
    public void UnityEvent_SpawnArena()
    {
        if (GameSession.ArenaInProgress) return;

        DunGen.Tile tile = Player.GetPlayerTile();
        if (tile == null) return;

        var roomEventHandler = tile.GetComponent<RoomEventHandler>();
        if (!roomEventHandler || !roomEventHandler.EnemySpawner) return;

        roomEventHandler.StartArenaEvent(Quests.QuestObjectiveData.QuestObjectiveType.None);
        // Counted only when an arena actually starts, so early returns don't use up the limit.
        arenasSpawned++;
    }

    public override bool HasCondition()
    {
        return arenasSpawned < spawnLimit && !GameSession.ArenaInProgress;
    }
}
