/*
 * Rolls once at start whether the linked jump scare is despawned; if so, the public methods hide
 * the enemy, spawn equipment loot and stop its animator, otherwise they do nothing.
 */
using UnityEngine;

public class DespawnScare : MonoBehaviour
{
    [SerializeField] private JumpScare scareToDespawn;
    [SerializeField] private GameObject objectToDisable;
    [SerializeField] private Animator animatorToDisable;

    private bool doDespawn;
    
    private void Start()
    {
        // Test mode skips the roll, leaving doDespawn false.
        if (ScareController.TestScares)
        {
            return;
        }

        // Integer Random.Range excludes 4 and gives 0 to 3, so three rolls in four despawn.
        doDespawn = Random.Range(0, 4) != 0;
        if (doDespawn)
        {
            scareToDespawn.DespawnScare = true;
        }
    }

    public void DespawnEnemyAndSpawnReward()
    {
        if (!doDespawn)
        {
            return;
        }

        objectToDisable.gameObject.SetActive(false);

        LootSpawnOptions options = new LootSpawnOptions
        {
            EquipmentSpawnWeight = 1f,
            SpawnOffset = 0.025f,
            UseTransformForward = true,
        };

        LootController.SpawnLoot(transform, options);
    }

    public void DisableAnimator()
    {
        if (doDespawn)
        {
            animatorToDisable.enabled = false;
        }
    }
}
