/*
 * Runs a loot chest from its arrival to its opening. Initialize picks the style and whether it
 * holds a perk, Update eases it down into place and then enables its trigger, and Activate charges
 * essence and starts the open animation. PlayAnimationOpenSfx and ShowLoot then play sounds,
 * reveal a perk or spawn loot, and destroy the chest.
 */
using System;
using VLB;
using PlayerLogic;
using UnityEngine;
using Utility.Attribute;

public class DropChest : MonoBehaviour
{
    private DropChestSpawnStyle SpawnStyle { get; set; }
    private static readonly int Open = Animator.StringToHash("Open");

    public enum DropChestSpawnStyle
    {
        Normal,
        Boss,
        Rare
    }

    [SerializeField] public Animator       ChestAnimator;
    [SerializeField] public Collider       TriggerCollider;
    [SerializeField] public VolumetricLightBeamSD LightBeam;
    [SerializeField] public GameObject     PerkChestEffect;
    [SerializeField] public ParticleSystem DropEffect;
    [SerializeField] public GameObject     Perk;

    [GetComponent(SearchMode.Children)] public MaterialChanger[] MaterialChangers;

    private int         opens;
    private float       currentDropTime;
    private Vector3     startPos;
    private const float InitialYOffset = 0.125f;
    private const float     DropTime     = 0.25f;
    private       bool  activated = false;
    private       bool    doneAnimating;
    private       bool  spawnPerk;

    private void Awake()
    {
        // The trigger stays off until the drop in Update finishes, so the chest can't be triggered
        // mid-drop.
        TriggerCollider.enabled = false;
        
        startPos = transform.position;
    }

    private void OnDisable()
    {
        // Hides the drop effect whenever the chest is disabled, including when it is destroyed.
        DropEffect.gameObject.SetActive(false);
    }

    public void Initialize(DropChestSpawnStyle spawnStyle)
    {
        SpawnStyle = spawnStyle;
        // Rare chests always hold a perk; others do when MathFormulas.ZeroToOne falls below 0.025.
        spawnPerk = SpawnStyle == DropChestSpawnStyle.Rare || MathFormulas.ZeroToOne < 0.025f;

        SoundBridge.Hooks.DropChestDropSfx.Play(transform);

        if (!spawnPerk)
        {
            return;
        }

        // Perk chests tint every child MaterialChanger with Color.clear and turn on the perk
        // effect.
        foreach (var materialChanger in MaterialChangers)
        {
            materialChanger.ChangeMaterial(Color.clear);
        }

        SoundBridge.Hooks.SkillDropSfx.Play(transform);
        PerkChestEffect.SetActive(true);
    }

    public int GetEssenceCost()
    {
        int cost = MathFormulas.GetDropChestCost();
        // Perk chests cost double, e.g. a base of 40 becomes 80.
        if (spawnPerk)
        {
            cost *= 2;
        }

        return cost;
    }

    public void Activate()
    {
	    int cost = GetEssenceCost();

        // Too little essence plays a sound and leaves both the chest and the essence untouched.
        if (PlayerInventory.Essence < cost)
        {
            SoundBridge.Hooks.DashSfx.Play(transform);
            return;
        }

        Player.PlayerInventory.AddEssence(-cost);

        ChestAnimator.SetBool(Open, true);
        // Setting activated makes the next Update turn off the trigger and this component.
        activated = true;
    }


    public void PlayAnimationOpenSfx()
    {
        // Counts calls: the first plays the first open sound, every later call the second.
        opens++;

        if (opens < 2)
        {
            SoundBridge.Hooks.DropChestOpen1Sfx.Play(transform.position);
        }
        else
        {
            SoundBridge.Hooks.DropChestOpen2Sfx.Play(transform.position);
        }
    }

    public void ShowLoot()
    {
        SoundBridge.Hooks.DropChestFinishSfx.Play(transform.position);

        if (spawnPerk)
        {
            EffectsReferences.RareSparkEffectsPlayer.PlayEffect(transform.position);

            Perk.SetActive(true);
            // The perk is reparented and registered for room culling before this chest destroys
            // itself below.
            TempObjects.ParentToActiveContainer(Perk.transform);
            Player.AddToRoomCulling(Perk);
        }
        else
        {
            EffectsReferences.CraftingSparkEffectsPlayer.PlayEffect(transform.position);

            LootSpawnOptions options;
            
            // Since Rare always sets spawnPerk, only Normal and Boss chests reach this switch.
            switch (SpawnStyle)
            {
            case DropChestSpawnStyle.Normal:
                // Integer Random.Range excludes 3, so Normal adds 0 to 2 levels and Boss 3 to 5.
                options = new LootSpawnOptions
                {
                    WeaponSpawnWeight    = 1f,
                    EquipmentSpawnWeight = 1f,
                    SpawnOffset          = 0f,
                    UseTransformPosition = true,
                    UseTransformForward  = true,
                    LevelBonus           = UnityEngine.Random.Range(0, 3),
                };
                break;
            case DropChestSpawnStyle.Boss:
                // E.g. a roll of 85 gives Mythic, and exactly 90 is still Mythic because both
                // tests are strict.
                float rollWithRarityBonus = MathFormulas.GetItemRollWithRarityBonus();
                ItemStats.ItemRarity itemRarityOverride;
                // Boss roll bands: above 90 Godlike, 80 to 90 Mythic, 60 to 80 Legendary, 60 and
                // below Rare.
                if (rollWithRarityBonus > 80f)
                {
                    if (rollWithRarityBonus > 90f)
                    {
                        itemRarityOverride = ItemStats.ItemRarity.Godlike;
                    }
                    else
                    {
                        itemRarityOverride = ItemStats.ItemRarity.Mythic;
                    }
                }
                else if (rollWithRarityBonus > 60f)
                {
                    itemRarityOverride = ItemStats.ItemRarity.Legendary;
                }
                else
                {
                    itemRarityOverride = ItemStats.ItemRarity.Rare;
                }
                
                options = new LootSpawnOptions
                {
                    WeaponSpawnWeight    = 1f,
                    EquipmentSpawnWeight = 1f,
                    SpawnOffset          = 0f,
                    ItemRarityOverride = itemRarityOverride,
                    UseTransformPosition = true,
                    UseTransformForward  = true,
                    LevelBonus = UnityEngine.Random.Range(0, 3)+3
                };
                break;
            default:
                throw new ArgumentOutOfRangeException();
            }

            LootController.SpawnLoot(transform, options);
        }

        // Both branches end by destroying the chest.
        Destroy(this.gameObject);
    }

    private void Update()
    {
        // Once activated, the chest stops updating for good.
        if (activated)
        {
            TriggerCollider.enabled = false;
            enabled                 = false;
            return;
        }

        if (doneAnimating)
        {
            return;
        }

        currentDropTime += Time.deltaTime;
        Vector3 to   = startPos;
        Vector3 from = startPos + Vector3.up * InitialYOffset;
        // Eases from 0.125 units above the Awake position down to it over 0.25 seconds, with
        // Coserp shaping the 0 to 1 ratio.
        float   ratio = LerpFunctions.Coserp(currentDropTime / DropTime);

        transform.position = Vector3.Lerp(from, to, ratio);

        // Only after the drop finishes can the chest be triggered.
        if (currentDropTime > DropTime)
        {
            TriggerCollider.enabled = true;
            doneAnimating           = true;
        }
    }
}
