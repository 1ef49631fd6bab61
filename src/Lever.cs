/*
 * Handles a lever that either toggles a door or, as a treasure chest, opens once. An opened chest
 * may trigger a jump scare instead of loot; otherwise it spawns loot whose options depend on the
 * best-loot flag and the player's class. Toggles are limited to one per second, and the up state
 * saved on disable is restored on enable.
 */
using System;
using static SoundBridge;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class Lever: MonoBehaviour
{
    /// <summary>
    /// Hashed once so SetBool and GetBool avoid string lookups.
    /// </summary>
    private static readonly int Up = Animator.StringToHash("Up");

    [SerializeField] private Animator leverAnimator;
    [SerializeField] private Door door;
    
    [Header("Treasure Chest Settings")]
    [SerializeField] private bool treasureChest;
    [SerializeField] private bool spawnBestLoot;
    [SerializeField] private JumpScare treasureScare;

    private const float DoorCooldown = 1.0f;
    private float doorCooldownTimeStamp;
    
    private bool wasUp;
    private bool chestOpened;

    public bool IsUp => leverAnimator.GetBool(Up);
    public bool TreasureChest => treasureChest;

    /// <summary>
    /// A PlayerStats.OneToHundred roll below this value allows the treasure scare.
    /// </summary>
    public const int ScareSpawnChance = 5;
    
    //
    // Unity methods
    //
    
    private void OnEnable()
    {
        // Restores the up state saved in OnDisable.
        leverAnimator.SetBool(Up, wasUp);
    }

    private void OnDisable()
    {
        wasUp = IsUp;
    }

    public void Toggle()
    {
        // && binds before ||, so an opened chest, a toggle within 1 second of the previous one, or
        // a missing animator each block the toggle.
        if (treasureChest && chestOpened || Time.time - doorCooldownTimeStamp < DoorCooldown || leverAnimator == null) return;

        leverAnimator.SetBool(Up, !leverAnimator.GetBool(Up));

        doorCooldownTimeStamp = Time.time;
        
        if (treasureChest)
        {
            chestOpened = true;
            
            // The scare needs a scare object and either a ready ScareController with a roll under
            // ScareSpawnChance, or test mode; it replaces the loot and returns before the collider
            // is disabled and the sound plays.
            if (treasureScare != null && (ScareController.ScareReady && PlayerLogic.PlayerStats.OneToHundred < ScareSpawnChance || ScareController.TestScares))
            {
                treasureScare.gameObject.SetActive(true);
                return;
            }

            LootSpawnOptions lootSpawnOptions = new()
                                                {
                                                    EquipmentSpawnWeight = 1.0f,
                                                    UseTransformPosition = true,
                                                    UseTransformForward = true,
                                                    MaySpawnEnemy = true,
                                                    SpawnOffset = 0.025f,
                                                };

            if (spawnBestLoot)
            {
                var sourceRoll = MathFormulas.GetItemRollWithRarityBonus();

                // Example: a roll of 95 gives Godlike, 70 gives Mythic, and 50 or below gives
                // Legendary.
                var treasureChestRarity = sourceRoll switch
                                          {
                                              > 90 => ItemStats.ItemRarity.Godlike,
                                              > 50 => ItemStats.ItemRarity.Mythic,
                                              _ => ItemStats.ItemRarity.Legendary,
                                          };

                lootSpawnOptions.ItemRarityOverride = treasureChestRarity;
                // The integer Range excludes its maximum, so the bonus is 1 to 3.
                lootSpawnOptions.LevelBonus = UnityEngine.Random.Range(1, 4);
            }
                        
            if (Global.PlayerClass.MyType == PlayerClassData.PlayerClassType.Hoarder)
            {
                // For a Hoarder, all options, including any best-loot rarity, are replaced with a
                // 200-value essence drop.
                lootSpawnOptions = new()
                                   {
                                       EssenceSpawnWeight = 1.0f,
                                       UseTransformPosition = true,
                                       EssenceValue = 200,
                                   };
            }

            LootController.SpawnLoot(transform.parent, lootSpawnOptions);
        }
        else
        {
            // Passes the lever's new up state to the door.
            door.Open(leverAnimator.GetBool(Up));
        }

        // Once a chest is opened its collider is disabled, so it can never be used again.
        var lever = transform.GetComponent<Collider>();
        if (lever && treasureChest) lever.enabled = false;

        Hooks.LeverSfx.Play(transform.position);
    }
}
