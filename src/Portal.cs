/*
 * Sends the player through a portal whose destination depends on this GameObject's tag. The move
 * runs one frame after the trigger, and repeat triggers are ignored while one is pending.
 */
using System.Collections;
using UnityEngine;

public class Portal : MonoBehaviour
{
    /// <summary>
    /// Set on the first call and cleared when the coroutine finishes, so extra calls before then
    /// are dropped.
    /// </summary>
    private bool goingThroughPortal;

    public void UnityEvent_GoThroughPortal()
    {
        if (goingThroughPortal) return;
        
        goingThroughPortal = true;
        StartCoroutine(DelayedGoThroughPortal());
    }

    private IEnumerator DelayedGoThroughPortal()
    {
        // Waits one frame before acting.
        yield return null;
        
        // Tags are checked in order and only the first match acts; an unmatched tag does nothing,
        // but the flag is still cleared.
        if (transform.CompareTag("GraveyardPortal"))
        {
            GraveyardController.SpawnAtPortal(transform);
        }
        else if (gameObject.CompareTag("TrialExitPortal"))
        {
            GraveyardController.ReturnFromTrial(transform);
        }
        else if (transform.CompareTag("MawExitPortal"))
        {
            GraveyardController.ReturnFromMaw(transform);
        }
        else if (transform.CompareTag("MawPortal"))
        {
            GraveyardController.WarpToMaw();
        }
        else if (transform.CompareTag("TrialPortal"))
        {
            GraveyardController.WarpToTrial();
        }
        else if (transform.CompareTag("DungeonPortal"))
        {
            LevelGenerator.GenerateLevel(LevelProgressKey.AreaLevelType.Dungeon);
        }
        else if (transform.CompareTag("CavePortal"))
        {
            LevelGenerator.GenerateLevel(LevelProgressKey.AreaLevelType.Cave);
        }
        else if (transform.CompareTag("ForestPortal"))
        {
            LevelGenerator.GenerateLevel(LevelProgressKey.AreaLevelType.Forest);
        }

        goingThroughPortal = false;
    }
}
