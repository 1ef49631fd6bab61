/*
 * Tests that a player standing at the origin sees a context prompt for an item or interactive
 * object just in front of it, and that pressing Use acts on it. The items tested are weapons,
 * armour, levers, a dead guard, a quest giver, a drop chest, a purging statue and a tutorial. The
 * file also checks the HUD slots for broken armour and for the held weapon. Start builds the scene
 * in a fixed order and runs a few frames. Place and Target put objects a quarter unit ahead of the
 * player. Use presses and releases the Use action. Each test reads the prompt before Use, because
 * an item taken by Use leaves view.
 */
using System;
using ChallengeOrbs;
using PlayerLogic;
using Tests.Perks;
using Tests.Rooms;
using UI;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Player
{
    public class InteractionTests : GameTest
    {
        /// <summary>
        /// The order is global data, session, optional HUD slots, context controller, player, then
        /// room singletons. The context controller exists before the player is built. slots is true
        /// only for the HUD slot tests.
        /// </summary>
        private static ContextController Start(bool slots = false)
        {
            GameRig.Global();
            GameRig.Session();
            if (slots) PlayerRig.Slots();
            ContextController context = PlayerRig.Context();
            PlayerRig.Build();
            RoomsRig.Singletons();
            // Three frames let the new objects finish their startup before a test places anything.
            Engine.Run(3);
            return context;
        }

        /// <summary>An item instance lying just in front of the player's feet.</summary>
        private static T Place<T>(T prefab) where T : Component
        {
            // Slightly above the floor and 0.25 along +z, in front of the player.
            // ItemBehindThePlayerIsIgnored uses -0.25 to put an item behind.
            return Object.Instantiate(prefab, new Vector3(0f, 0.1f, 0.25f), Quaternion.identity);
        }

        private static void Use()
        {
            // The press and the release each get their own frame, so the action is seen going down
            // and then up.
            PlayerRig.Action("Player/Use").Press();
            Engine.Step();
            PlayerRig.Action("Player/Use").Release();
            Engine.Step();
        }

        [Fact]
        public void WeaponInViewShowsItsPromptAndUsePicksItUp()
        {
            ContextController context = Start();
            WeaponPickUp floorWeapon = Place(PlayerRig.WeaponPrefab("Axe"));
            // Two frames give the context detection time to notice the new weapon before the
            // prompt is read.
            Engine.Run(2);

            // The prompt and its text are captured before Use, because after the pickup the weapon
            // is no longer on the floor.
            bool prompt = Host.Get<ContextDisplay>(context, "primaryContextDisplay").gameObject.activeSelf;
            string action = Host.Get<TMPro.TextMeshProUGUI>(context, "actionText").text;
            Use();

            AssertNoExceptions();
            Assert.True(prompt);
            Assert.Equal("Equip", action);
            Assert.Same(floorWeapon, PlayerWeaponController.EquippedWeaponContainer.WeaponPickUp);
            Assert.False(PlayerWeaponController.AvailableWeaponContainers[0].IsEmpty);
            // After one pickup into empty slots, the first container is filled and SwapWeaponIndex
            // reads 1.
            Assert.Equal(1, PlayerWeaponController.SwapWeaponIndex);
        }

        [Fact]
        public void WeaponInViewWithBothSlotsFullShowsSwap()
        {
            ContextController context = Start();
            // Two pickups fill both weapon slots, so the third axe is prompted with "Swap" rather
            // than "Equip".
            for (int i = 0; i < 2; i++)
            {
                Place(PlayerRig.WeaponPrefab("Axe"));
                Engine.Run(2);
                Use();
            }
            Place(PlayerRig.WeaponPrefab("Axe"));
            Engine.Run(2);

            AssertNoExceptions();
            Assert.False(PlayerWeaponController.AvailableWeaponContainers[1].IsEmpty);
            Assert.Equal("Swap", Host.Get<TMPro.TextMeshProUGUI>(context, "actionText").text);
        }

        [Fact]
        public void LeavingTheItemClosesThePrompt()
        {
            ContextController context = Start();
            Place(PlayerRig.WeaponPrefab("Axe"));
            Engine.Run(2);

            // Warping the player five units along x takes the axe out of view; two frames later
            // the prompt is hidden.
            PlayerMovementController.Warp(new Vector3(5f, 0f, 0f));
            Engine.Run(2);

            Assert.False(Host.Get<ContextDisplay>(context, "primaryContextDisplay").gameObject.activeSelf);
        }

        [Fact]
        public void ItemBehindThePlayerIsIgnored()
        {
            Start();
            WeaponPickUp floorWeapon = Object.Instantiate(PlayerRig.WeaponPrefab("Axe"), new Vector3(0f, 0.1f, -0.25f), Quaternion.identity);
            Engine.Run(2);

            Use();

            // The equipped container must not hold the weapon that lay behind the player.
            Assert.NotSame(floorWeapon, PlayerWeaponController.EquippedWeaponContainer.WeaponPickUp);
        }

        [Fact]
        public void UseEquipsArmorAndItsStatsCount()
        {
            Start();
            PlayerStats stats = PlayerLogic.Player.PlayerStats;
            // The stats are read before equipping, so the expected values are these plus the
            // helmet's implicit values and item bonuses.
            int defense = stats.Defense, health = stats.Health;
            Equipment helmet = Place(PlayerRig.EquipmentPrefab("Helmet", Equipment.EquipmentType.Helmet));
            Engine.Run(2);

            Use();

            AssertNoExceptions();
            Assert.True(helmet.Equipped);
            Assert.Contains(helmet, PlayerLogic.Player.PlayerInventory.Equipment);
            // An equipped piece's GameObject is switched off.
            Assert.False(helmet.gameObject.activeSelf);
            Assert.Equal(defense + helmet.ImplicitDefense + helmet.ItemStats.DefenseBonus, stats.Defense);
            Assert.Equal(health + helmet.ImplicitHealth + helmet.ItemStats.HealthBonus, stats.Health);
        }

        [Fact]
        public void SecondItemOfASlotReplacesTheFirst()
        {
            Start();
            PlayerStats stats = PlayerLogic.Player.PlayerStats;
            int defense = stats.Defense;
            Equipment first = Place(PlayerRig.EquipmentPrefab("Helmet", Equipment.EquipmentType.Helmet));
            Engine.Run(2);
            // Equip is called directly here, so the slot rule is tested without the prompt.
            PlayerLogic.Player.PlayerInventory.Equip(first);
            Equipment second = Place(PlayerRig.EquipmentPrefab("Helm", Equipment.EquipmentType.Helmet));
            Engine.Run(2);

            PlayerLogic.Player.PlayerInventory.Equip(second);

            AssertNoExceptions();
            // Only the second helmet stays in the inventory. The first is unequipped, its object
            // is active again, and only the second helmet's defence counts.
            Assert.Equal(new[] { second }, PlayerLogic.Player.PlayerInventory.Equipment);
            Assert.False(first.Equipped);
            Assert.True(first.gameObject.activeSelf);
            Assert.Equal(defense + second.ImplicitDefense + second.ItemStats.DefenseBonus, stats.Defense);
        }

        /// <summary>An interactive object in front of the player, as its prefab holds it.</summary>
        private static GameObject Target(string name, Interactive.InteractiveType type, Action<GameObject> setup, Transform parent = null) => Host.Build(name, go =>
        {
            // Every target sits on the interactive layer at the same spot Place uses. Only a
            // Tutorial is made without requiresInput. setup runs after Interactive is added, and
            // the object may be built under a given parent.
            go.layer = LayerUtility.InteractiveLayer;
            go.transform.position = new Vector3(0f, 0.1f, 0.25f);
            Host.Add<Interactive>(go, ("interactiveType", type), ("requiresInput", type != Interactive.InteractiveType.Tutorial));
            setup(go);
        }, parent);

        /// <summary>An interactive of the given kind; returns whether its use has taken effect.</summary>
        private static Func<bool> Usable(string kind)
        {
            // Each case builds one kind of interactive and returns a probe that should read false
            // before Use and true after.
            switch (kind)
            {
                case "Lever":
                    // The door is a separate object, and the lever is built under its own
                    // LeverStand parent. The probe watches whether the door opens.
                    Door door = Host.Build("Door", go => go.AddComponent<Door>()).GetComponent<Door>();
                    Target("Lever", Interactive.InteractiveType.Lever, go =>
                    {
                        go.AddComponent<BoxCollider>();
                        Host.Add<Lever>(go, ("leverAnimator", go.AddComponent<Animator>()), ("door", door));
                    }, Host.Build("LeverStand", null).transform);
                    return () => door.IsOpen;
                case "DeadGuard":
                    DeadGuard guard = null;
                    Target("DeadGuard", Interactive.InteractiveType.DeadGuard, go =>
                    {
                        Host.Child(go, "Model", typeof(Animator));
                        guard = Host.Add<DeadGuard>(go);
                        guard.FlipBodyTrigger = go.AddComponent<BoxCollider>();
                        guard.ScareTrigger = Host.Child(go, "Scare", typeof(BoxCollider)).GetComponent<BoxCollider>();
                        guard.WeaponSpawner = Host.Add<WeaponSpawner>(Host.Child(go, "Spawner"));
                        guard.EmissionLerp = Host.Add<EmissionLerp>(go, ("emissiveMaterials", new MeshRenderer[0]), ("emissiveMaterialsSkinned", new SkinnedMeshRenderer[0]));
                    });
                    // A used guard shows as its scare trigger enabled and its flip trigger
                    // disabled.
                    return () => guard.ScareTrigger.enabled && !guard.FlipBodyTrigger.enabled;
                case "QuestGiver":
                    PlayerRig.Single<Quests.QuestController>();
                    DialogueUI dialogue = PerkRig.DialogueUI();
                    // The talk target is a child of the quest giver. The probe checks whether the
                    // dialogue canvas is shown.
                    Target("Talk", Interactive.InteractiveType.QuestGiver, go => go.AddComponent<BoxCollider>(), PerkRig.Helena().transform);
                    return () => dialogue.CanvasRoot.activeSelf;
                case "DropChest":
                    // With 60 essence and the probe expecting 10, using the chest must take 50,
                    // the same number its prompt shows.
                    PlayerInventory.Essence = 60;
                    Target("DropChest", Interactive.InteractiveType.DropChest, go => Host.Add<DropChest>(go,
                        ("ChestAnimator", go.AddComponent<Animator>()), ("TriggerCollider", go.AddComponent<BoxCollider>()),
                        ("DropEffect", Host.Child(go, "Drop", typeof(ParticleSystem)).GetComponent<ParticleSystem>())));
                    return () => PlayerInventory.Essence == 10;
                default:
                    // The player carries a DeadlyTraps curse paired with a LuckBoost boon and the
                    // value 20. The essence is set to exactly the purging cost, and the statue is
                    // moved to the spot in front of the player.
                    PlayerLogic.Player.PlayerStats.ChallengeOrbPickUpDatum.Add(new ChallengeOrbPickUpData(
                        PerkRig.Curse(ChallengeOrbData.ChallengeType.DeadlyTraps), PerkRig.Boon(ChallengeBuffData.ChallengeBuff.LuckBoost), 20));
                    PlayerInventory.Essence = MathFormulas.GetPurgingStoneCost();
                    PerkRig.PurgingStatue().transform.position = new Vector3(0f, 0.1f, 0.25f);
                    return () => !PlayerLogic.Player.HasChallengeOrb(ChallengeOrbData.ChallengeType.DeadlyTraps);
            }
        }

        [Theory]
        [InlineData("Lever", "Open")]
        [InlineData("DeadGuard", "Check")]
        [InlineData("QuestGiver", "Talk")]
        [InlineData("DropChest", "50")]
        [InlineData("PurgingStatue", "Purge")]
        public void InteractiveInViewPromptsItsUseAndUseActsOnIt(string kind, string action)
        {
            ContextController context = Start();
            // The target is built while the player stands five units away. It comes into view only
            // when the player is warped back to the origin.
            PlayerMovementController.Warp(new Vector3(5f, 0f, 0f));
            Engine.Run(60);
            Func<bool> used = Usable(kind);
            Engine.Run(20);
            PlayerMovementController.Warp(Vector3.zero);
            Engine.Run(2);

            string shown = Host.Get<TMPro.TextMeshProUGUI>(context, "actionText").text;
            bool button = Host.Get<ButtonPrompt>(context, "buttonPrompt").gameObject.activeSelf;
            // The probe is read before Use, so a true result afterwards must come from the use.
            bool before = used();
            Use();

            AssertNoExceptions();
            Assert.Equal(action, shown);
            Assert.True(button);
            Assert.False(before);
            Assert.True(used());
        }

        [Fact]
        public void TutorialInViewShowsItsTextWithoutInput()
        {
            ContextController context = Start();
            Target("DodgeTutorial", Interactive.InteractiveType.Tutorial, go =>
            {
                go.AddComponent<BoxCollider>();
                // The tutorial is bound to the Kick action, so its prompt shows "Kick" even though
                // Use is pressed. Without requiresInput, the prompt carries the tutorial text.
                Host.Add<TutorialPrompt>(go, ("tutorialDatum", new[] { new TutorialData { TutorialText = "Dodge", TutorialDescription = "Dash away." } }),
                    ("inputActionReference", UnityEngine.InputSystem.InputActionReference.Create(PlayerRig.Action("Player/Kick"))));
            });
            Engine.Run(2);
            Use();

            AssertNoExceptions();
            ContextDisplay display = Host.Get<ContextDisplay>(context, "primaryContextDisplay");
            Assert.True(display.gameObject.activeSelf);
            Assert.Contains("Dodge", Host.Get<TMPro.TextMeshProUGUI>(display, "nameAndLevelText").text);
            Assert.Equal("Kick", Host.Get<TMPro.TextMeshProUGUI>(context, "actionText").text);
        }

        /// <summary>
        /// Reads a slot field from the one EquipmentSlotUI found in the scene.
        /// </summary>
        private static SlotUI Slot(string name) => Host.Get<SlotUI>(Object.FindObjectOfType<EquipmentSlotUI>(), name);

        /// <summary>A broken item leaves the inventory and the stats; its HUD slot stays, without its bar.</summary>
        [Fact]
        public void BrokenArmorLeavesTheInventoryAndItsStats()
        {
            Start(true);
            PlayerStats stats = PlayerLogic.Player.PlayerStats;
            int defense = stats.Defense;
            SlotUI slot = Slot("helmetSlot");
            // The helmet slot is captured while nothing is worn, to show it is hidden at first.
            bool shownBefore = slot.gameObject.activeSelf;
            Equipment helmet = Place(PlayerRig.EquipmentPrefab("Helmet", Equipment.EquipmentType.Helmet));
            Engine.Run(2);
            Use();
            bool shownWorn = slot.gameObject.activeSelf && slot.DurabilityBar.gameObject.activeSelf;

            // Breaking the helmet removes it from the inventory and from the stats. helmet == null
            // relies on Unity's equality, which treats a destroyed object as null.
            helmet.DurabilityStats.Break();
            Engine.Run(2);

            AssertNoExceptions();
            Assert.Empty(PlayerLogic.Player.PlayerInventory.Equipment);
            Assert.Equal(defense, stats.Defense);
            Assert.True(helmet == null);
            Assert.False(shownBefore);
            Assert.True(shownWorn);
            Assert.True(slot.gameObject.activeSelf);
            // The slot stays visible after the break; the durability bar is swapped for the
            // destroyed icon.
            Assert.False(slot.DurabilityBar.gameObject.activeSelf);
            Assert.True(slot.DestroyedIcon.gameObject.activeSelf);
        }

        /// <summary>The held weapon's slot is marked and prompts to go unarmed; unarmed, it is only faintly marked.</summary>
        [Theory]
        [InlineData(false, 0.75f, 1.1f)]
        [InlineData(true, 0.33f, 1f)]
        public void WeaponSlotsMarkTheHeldWeapon(bool unarmed, float alpha, float scale)
        {
            // weapon1Slot holds the held weapon. Armed, its border has alpha 0.75 and scale 1.1.
            // After UnequipWeapon, it has alpha 0.33 and scale 1. Both are compared to three
            // decimal places.
            Start(true);
            if (unarmed)
            {
                PlayerWeaponController.UnequipWeapon();
            }

            SlotUI held = Slot("weapon1Slot"), other = Slot("weapon2Slot");
            AssertNoExceptions();
            Assert.True(held.IconBorderSelect.gameObject.activeSelf);
            Assert.Equal(alpha, held.IconBorderSelect.color.a, 3);
            Assert.Equal(scale, held.transform.localScale.x, 3);
            // In both cases the held slot's prompt is bound to EquipUnarmed. The other slot shows
            // no border, prompt or bar.
            Assert.Same(InputManager.EquipUnarmed, held.ButtonPrompt.InputActionReference);
            Assert.True(held.DurabilityBar.gameObject.activeSelf);
            Assert.False(other.IconBorderSelect.gameObject.activeSelf);
            Assert.False(other.ButtonPrompt.gameObject.activeSelf);
            Assert.False(other.DurabilityBar.gameObject.activeSelf);
        }
    }
}
