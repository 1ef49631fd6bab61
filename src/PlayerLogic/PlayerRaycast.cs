/*
 * Each frame, this finds the interactive object the player is facing and drives its context prompt
 * and use-button actions. Update asks RadiusCheck for a target from a sphere overlap around the
 * player, which filters by walls, height and viewport and ranks by angle from the camera's forward
 * direction. RadiusCheck also fires targets that need no input and have no prompt, such as
 * dialogue triggers, by itself. CheckForInteractableInput then runs selling or use actions for the
 * chosen target, and Update opens a prompt through ProcessInteractive only when the target
 * changes. lastPromptInteractive and canSell carry state between frames, and the static helpers
 * reach them through the singleton Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ChallengeOrbs;
using Quests;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

namespace PlayerLogic
{
    public class PlayerRaycast : ProtectedSingletonBehavior<PlayerRaycast>
    {
        /// <summary>
        /// Radius of the overlap sphere around this transform, so only colliders within 0.3 units
        /// are candidates.
        /// </summary>
        private const float ItemPickUpDistance = .3f;
        /// <summary>
        /// Vertical cutoff for candidates: a height difference of 0.4 passes, but 0.5 or more is
        /// rejected because the test uses &gt;=.
        /// </summary>
        private const float MaxFocusHeight = .5f;

        // To improve performance I'm caching the values returned from OverlapSpheres
        private Collider[] interactiveHits;

        /// <summary>
        /// The interactive whose prompt is open. Update compares against it so the same prompt is
        /// not closed and reopened every frame.
        /// </summary>
        private Interactive lastPromptInteractive;
        /// <summary>
        /// Reused every RadiusCheck call so that filtering and sorting do not allocate a new list
        /// per frame.
        /// </summary>
        private readonly List<Collider> preferredTargets = new List<Collider>();

        /// <summary>
        /// Recomputed in every CheckForInteractableInput call and exposed through the static
        /// CanSell, which reports false when no instance exists.
        /// </summary>
        private bool canSell;
        public static bool CanSell => Instance && Instance.canSell;

        protected override void ProcessAwake()
        {
            // Five slots cap how many colliders one overlap can report; any extra hits in range
            // are dropped by OverlapSphereNonAlloc.
            interactiveHits = new Collider[5];
        }

        private void Update()
        {
            var interactive = RadiusCheck((int)LayerUtility.InteractiveLayerMask, ref interactiveHits, Player.PlayerCam, ItemPickUpDistance);
            
            // Input runs before the prompt logic and on every frame, even when the prompt is
            // unchanged, so button presses are never skipped by the early return below.
            CheckForInteractableInput(interactive);
            if (interactive)
            {
                // A target without a prompt, or the one already shown, leaves the current UI
                // untouched. Because of the return, the close in the else branch is also skipped.
                if (!interactive.HasPrompt || interactive == lastPromptInteractive) return;

                ContextController.CloseAll();
                ProcessInteractive(interactive);
                lastPromptInteractive = interactive;
            }
            else
            {
                // With no target, all prompts close and the remembered interactive is cleared, so
                // walking back to the same object shows its prompt again.
                ContextController.CloseAll();
                lastPromptInteractive = null;
            }
        }

        /// <summary>
        /// Forgets the shown interactive, so the next Update reopens the prompt for the current
        /// target even if it has not changed.
        /// </summary>
        public static void ClearLastInteractive()
        {
            if (!Instance) return;
            Instance.lastPromptInteractive = null;
        }

        /// <summary>
        /// A disabled MonoBehaviour gets no Update calls, so detection, prompts and input handling
        /// all stop until it is re-enabled.
        /// </summary>
        public static void SetEnabled(bool enabled)
        {
            if (!Instance) return;
            Instance.enabled = enabled;
        }

        // overlapSpheres variant of the Unity Raycast. Performs better and is layermask friendly 
        private Interactive RadiusCheck(int layerMask, ref Collider[] cachedColliders, Camera mainCam, float distance)
        {
            // The array is scanned over its full length below, so stale colliders from the
            // previous frame must be nulled. OverlapSphereNonAlloc only writes the slots it fills.
            ClearColliders(cachedColliders);
            if (Physics.OverlapSphereNonAlloc(transform.position, distance, cachedColliders, layerMask) < 1) return null;

            preferredTargets.Clear();

            for (var i = 0; i < cachedColliders.Length; i++)
            {
                var target = cachedColliders[i];
                if (target == null) continue;
                // Drops targets with a wall between the player's offset position and the nearest
                // point on the target's collider.
                if (LayerUtility.WallIsBlocking(target.ClosestPoint(Player.OffsetPos), Player.OffsetPos)) continue;
                if (Mathf.Abs((transform.position - target.transform.position).y) >= MaxFocusHeight) continue;
                
                preferredTargets.Add(target);
            }

            // Iterates backwards so RemoveAt(i) does not shift the entries still to be visited.
            for (var i = preferredTargets.Count - 1; i >= 0; i--)
            {
                var target = preferredTargets[i];
                var interactive = target.GetComponent<Interactive>();

                var isInView = InViewPortBounds(mainCam.WorldToViewportPoint(target.transform.position));
                
                // For things like dialogue, we don't directly search for objects but instead run the logic anytime the player
                // gets within the maxdistance. 
                if (!interactive.RequiresInput && isInView && !interactive.HasPrompt)
                {
                    ProcessInteractive(interactive);
                    preferredTargets.RemoveAt(i);
                }
            }

            // Sorting by the angle between the camera's forward vector and the direction from the
            // player to each target puts the one the player looks at most directly first.
            var camForward = Player.PlayerCam.transform.forward;
            
            // check our targets based on how close they are to the player's view, so we find the one they're looking towards
            preferredTargets.Sort((a, b) =>
            {
                return Vector3.Angle(camForward, a.transform.position - Player.OffsetPos).CompareTo(Vector3.Angle(camForward, b.transform.position - Player.OffsetPos));
            });
            
            // Sorted targets can still be outside the viewport, so the first one that is in view
            // wins. For example, with in-view targets at 10° and 40°, the 10° one is returned.
            foreach (var target in preferredTargets)
            {
                var isInView = InViewPortBounds(mainCam.WorldToViewportPoint(target.transform.position));
                if (!isInView) continue;
                
                return target.GetComponent<Interactive>();
            }

            return null;
        }

        // runs the logic for our interactive. Require input signifies that you have to press a button to trigger this while prompt triggers a UI object to appear.
        private void ProcessInteractive(Interactive interactive)
        {
            // Only types with a case do anything. Anvil, PotionShrine, PerkOrb and PerkReroller
            // show their prompt only while their component is enabled.
            switch (interactive.GetInteractiveType())
            {
                case Interactive.InteractiveType.Lever:
                    ContextController.ShowLeverPrompt();
                    break;
                case Interactive.InteractiveType.DeadGuard:
                    ContextController.ShowDeadGuardPrompt();
                    break;
                case Interactive.InteractiveType.QuestGiver:
                    ContextController.ShowDialoguePrompt();
                    break;
                case Interactive.InteractiveType.StatUpgrade:
                    ContextController.ShowStatUpgradePrompt();
                    break;
                case Interactive.InteractiveType.Equipment:
                    var contextType = ContextController.ContextType.Swap;
                    var equipment = interactive.GetComponent<Equipment>();
                    // The currently equipped item of the same equipment type is passed to the
                    // prompt whether the choice is Equip or Swap.
                    var equipped = Player.PlayerInventory.GetEquippedItemOfType(equipment.MyEquipmentType);

                    // Swap is the default; Equip is chosen when HasEquippedItem returns false for
                    // this piece.
                    if (!Player.PlayerInventory.HasEquippedItem(equipment)) contextType = ContextController.ContextType.Equip;
                    ContextController.ShowEquipmentPrompt(equipment, contextType, equipped);
                    break;
                case Interactive.InteractiveType.Weapon:
                    var hasExtra = false;
                    // If any weapon container is empty, hasExtra is set, which selects Equip.
                    // Otherwise the type is Swap.
                    foreach (var weaponContainer in PlayerWeaponController.AvailableWeaponContainers)
                    {
                        if (weaponContainer.IsEmpty) hasExtra = true;
                    }
                    var type = hasExtra ? ContextController.ContextType.Equip : ContextController.ContextType.Swap;
                    // The weapon in the equipped container is handed to the prompt along with the
                    // pickup on the ground.
                    var weaponPickUp = PlayerWeaponController.EquippedWeaponContainer.WeaponPickUp;
                    
                    ContextController.ShowWeaponPrompt(interactive.GetComponent<WeaponPickUp>(), type, weaponPickUp);
                    break;
                case Interactive.InteractiveType.Anvil:
                    var anvil = interactive.GetComponent<CraftingAnvil>();
                    if (anvil.enabled) ContextController.ShowCraftingPrompt(anvil.EssenceCostMultiplier);
                    break;
                case Interactive.InteractiveType.PotionShrine:
                    var potionShrine = interactive.GetComponent<PotionShrine>();
                    if(potionShrine.enabled) ContextController.ShowPotionPrompt(potionShrine);
                    break;
                case Interactive.InteractiveType.PerkOrb:
                    var perkOrb = interactive.GetComponent<PerkOrb>();
                    if (perkOrb.enabled) ContextController.ShowPerkOrbPrompt(perkOrb);
                    break; 
                case Interactive.InteractiveType.Tutorial:
                    // Tutorial and Food act right away instead of showing a prompt. From
                    // RadiusCheck's no-input branch, this can repeat every frame the target stays
                    // in view.
                    var tutorialPrompt = interactive.transform.GetComponent<TutorialPrompt>();
                    tutorialPrompt.Activate();
                    break;
                case Interactive.InteractiveType.Food:
                    var food = interactive.transform.GetComponent<Food>();
                    food.StartFollowingPlayer();
                    break;
                case Interactive.InteractiveType.ChallengeOrb:
                    var challengeOrb = interactive.GetComponent<ChallengeOrb>();
                    ContextController.ShowChallengeOrbPrompt(challengeOrb);
                    break;
                case Interactive.InteractiveType.PerkReroller:
                    var perkReroller = interactive.GetComponent<PerkReroller>();
                    if (perkReroller.enabled) ContextController.ShowPerkRerollerPrompt();
                    break;
                case Interactive.InteractiveType.DropChest:
                    var dropChest = interactive.GetComponent<DropChest>();
                    ContextController.ShowDropChestPrompt(dropChest);
                    break;
                case Interactive.InteractiveType.Gravestone:
                    var gravestone = interactive.GetComponent<Gravestone>();
                    ContextController.ShowGravePrompt(gravestone);
                    break;
                case Interactive.InteractiveType.PurgingStatue:
                    var purgeStatue = interactive.GetComponent<PurgingStatue>();
                    ContextController.ShowPurgeStatuePrompt(purgeStatue);
                    break;
                case Interactive.InteractiveType.SinToken:
                    ContextController.ShowSinTokenPrompt();
                    break;
                case Interactive.InteractiveType.Portal:
                    // no prompt needed for this one--but this int is needed to check for different input buttons / logic
                    break;
                default:
                    break;
            }
        }

        // runs the use button logic if the collided object requires it
        private void CheckForInteractableInput(Interactive interactive)
        {
            // Without a target, or for targets that need no button, selling is switched off and no
            // input is read.
            if (interactive == null || !interactive.RequiresInput)
            {
                canSell = false;
                return;
            }

            var interactiveType = interactive.GetInteractiveType();

            // Selling applies only to Equipment and Weapon targets, and only while
            // ItemSeller.CanSell is true.
            canSell = ItemSeller.CanSell && (interactiveType == Interactive.InteractiveType.Equipment ||
                                             interactiveType == Interactive.InteractiveType.Weapon);

            // Selling takes priority. The return means that when Use2 sells an item, the Use
            // action is not also processed in the same frame.
            if (CanSell && Use2Button)
            {
                switch (interactiveType)
                {
                    case Interactive.InteractiveType.Weapon:
                        var weaponPickUp = interactive.GetComponent<WeaponPickUp>();
                        weaponPickUp.Sell(true);
                        break;
                    case Interactive.InteractiveType.Equipment:
                        var equipment = interactive.GetComponent<Equipment>();
                        equipment.Sell(true);
                        break;
                }

                return;
            }
            
            if (!UseButton) return;

            // Types without a case here, such as Portal, Tutorial or Food, reach default and throw
            // ArgumentOutOfRangeException whenever the Use button is pressed on an interactive
            // that requires input.
            switch (interactive.GetInteractiveType())
            {
                case Interactive.InteractiveType.DeadGuard:
                    var deadGuard = interactive.GetComponent<DeadGuard>();
                    if (deadGuard) deadGuard.Check();
                    break;
                //Activate dialogue
                case Interactive.InteractiveType.QuestGiver:
                    var questGiver = interactive.GetComponentInParent<QuestGiver>();
                    if (questGiver) questGiver.StartDialogue();
                    break;
                //Flip Lever
                case Interactive.InteractiveType.Lever:
                    var lever = interactive.GetComponent<Lever>();
                    if (lever) lever.Toggle();
                    break;
                case Interactive.InteractiveType.Weapon:
                    // The pickup is passed by transform rather than by its WeaponPickUp component.
                    PlayerWeaponController.PickUpWeapon(interactive.transform);
                    break;
                case Interactive.InteractiveType.Equipment:
                    Player.PlayerInventory.Equip(interactive.GetComponent<Equipment>());
                    break;
                case Interactive.InteractiveType.Anvil:
                    var anvil = interactive.GetComponent<CraftingAnvil>();
                    if (anvil) anvil.Craft();
                    break;
                case Interactive.InteractiveType.PotionShrine:
                    var potionShrine = interactive.transform.GetComponent<PotionShrine>();
                    if (potionShrine) potionShrine.BuyPotion();
                    break;
                case Interactive.InteractiveType.PerkOrb:
                    var perkOrb = interactive.transform.GetComponent<PerkOrb>();
                    if (perkOrb) perkOrb.Activate();
                    break;
                case Interactive.InteractiveType.StatUpgrade:
                    var statUpgrade = interactive.transform.GetComponent<StatUpgrade>();
                    if (statUpgrade) statUpgrade.UpgradeStats();
                    break;
                case Interactive.InteractiveType.ChallengeOrb:
                    var challengeOrb = interactive.transform.GetComponent<ChallengeOrb>();
                    if (challengeOrb) challengeOrb.Activate();
                    break;
                case Interactive.InteractiveType.PerkReroller:
                    var perkReroller = interactive.GetComponent<PerkReroller>();
                    if (perkReroller) perkReroller.RerollPerks();
                    break;
                case Interactive.InteractiveType.DropChest:
                    var dropChest = interactive.GetComponent<DropChest>();
                    if (dropChest) dropChest.Activate();
                    break;
                case Interactive.InteractiveType.Gravestone:
                    var gravestone = interactive.GetComponent<Gravestone>();
                    if (gravestone) gravestone.Activate();
                    break;
                case Interactive.InteractiveType.PurgingStatue:
                    var purgeStatue = interactive.GetComponent<PurgingStatue>();
                    if (purgeStatue) purgeStatue.Activate();
                    break;
                case Interactive.InteractiveType.SinToken:
                    var sinToken = interactive.GetComponent<SinToken>();
                    if (sinToken) sinToken.Collect();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        // Uses unity's camera world position to viewpoint function to check if an object is in the player's gaze
        private static bool InViewPortBounds(Vector3 worldToViewportPoint)
        {
            // A positive z means the point is in front of the camera. Only x is checked, so (0.5,
            // 1.4, 3) counts as in view, while (0.5, 0.5, -2) behind the camera does not.
            if (worldToViewportPoint.z > 0)
            {
                var x = worldToViewportPoint.x;
                if (x > 0 && x < 1) return true;
            }

            return false;
        }

        // clears the collider arrays 
        private static void ClearColliders(Collider[] colliders)
        {
            // Nulls every slot so that the null check in RadiusCheck skips unused entries.
            for (var i = 0; i < colliders.Length; i++)
            {
                colliders[i] = null;
            }
        }

        /// <summary>
        /// Both buttons are read inside CheckForInteractableInput, once per Update call.
        /// </summary>
        private bool UseButton => InputManager.OnButtonDown(InputManager.Use);
        private bool Use2Button => InputManager.OnButtonDown(InputManager.Use2);
    }
}
