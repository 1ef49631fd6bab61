using UnityEngine;

/// <summary>
/// Marks a collider on the Interactive layer as something the player can use (PlayerRaycast).
/// Without input it runs as soon as it is in view; with a prompt it shows one while focused.
/// </summary>
public class Interactive : MonoBehaviour
{
    public enum InteractiveType
    {
        Lever,
        DeadGuard,
        QuestGiver,
        StatUpgrade,
        Equipment,
        Weapon,
        Anvil,
        PotionShrine,
        PerkOrb,
        Tutorial,
        Food,
        ChallengeOrb,
        PerkReroller,
        DropChest,
        Gravestone,
        PurgingStatue,
        SinToken,
        Portal
    }

    [SerializeField] private InteractiveType interactiveType;
    [SerializeField] private bool hasPrompt = true;
    /// <summary>
    /// Portal, Food and Tutorial must leave this off: PlayerRaycast has no use case for them.
    /// </summary>
    [SerializeField] private bool requiresInput = true;

    public bool HasPrompt => hasPrompt;
    public bool RequiresInput => requiresInput;

    public InteractiveType GetInteractiveType()
    {
        return interactiveType;
    }
}
