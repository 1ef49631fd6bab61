/*
 * Builds test GameObjects through Host.Build, Child, Add and Prefab, wiring each component's
 * serialized fields by name to the children made beside it, so the component finds the references
 * its scene would give it. Interactables go on LayerUtility.InteractiveLayer with an Interactive
 * of the matching type. Several are placed so that a player standing at the origin touches them.
 * The UI builders leave their canvas inactive so each window starts closed.
 */
using ChallengeOrbs;
using PlayerLogic;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;

namespace Tests.Perks
{
    /// <summary>
    /// The scene objects of the perk, orb, quest and unlock jobs, as their scenes hold them.
    /// </summary>
    public static class PerkRig
    {
        /// <summary>
        /// Loads by asset name from the Resources folder UnlockData; Resources.Load gives null when
        /// no asset has that name.
        /// </summary>
        public static UnlockData Unlock(string name) => Resources.Load<UnlockData>("UnlockData/" + name);

        /// <summary>
        /// The game UI's unlock pop-up: a canvas root, title and description, a square and a wide icon.
        /// </summary>
        public static UnlockUI UnlockUI()
        {
            // The text parts sit under CanvasRoot, while the CanvasGroup goes on the top object
            // itself.
            return Host.Build("UnlockUI", go =>
            {
                GameObject root = Host.Child(go, "CanvasRoot");
                // Makes a child of the root carrying T and returns that component.
                T Part<T>(string name) where T : Component => Host.Child(root, name, typeof(T)).GetComponent<T>();
                // Nests the image one level down: "Icon" sits under "IconFrame" and "IconWide"
                // under "IconWideFrame".
                Image Icon(string name) => Host.Child(Host.Child(root, name + "Frame"), name, typeof(Image)).GetComponent<Image>();
                // Each tuple pairs an UnlockUI field name with the object stored into it.
                Host.Add<UnlockUI>(go,
                    ("verticalLayoutGroup", Part<VerticalLayoutGroup>("Layout")),
                    ("CanvasGroup", go.AddComponent<CanvasGroup>()),
                    ("TitleText", Part<TextMeshProUGUI>("Title")),
                    ("DescriptionText", Part<TextMeshProUGUI>("Description")),
                    ("IconImage", Icon("Icon")),
                    ("IconWideImage", Icon("IconWide")),
                    ("CanvasRoot", root));
            }).GetComponent<UnlockUI>();
        }

        /// <summary>
        /// Blank icons for the perk assets (their art is not written), as the orbs and tabs show them.
        /// </summary>
        public static void PerkIcons()
        {
            // Every permanent and equip perk asset in Global gets its own new sprite.
            foreach (PerkDataPermanent perk in Global.PerkDataPermanent)
            {
                perk.Icon = Icon();
            }
            foreach (PerkDataEquip perk in Global.PerkDataEquip)
            {
                perk.Icon = Icon();
            }
        }

        /// <summary>
        /// A 1×1 texture as a sprite, with its pivot at the bottom-left corner.
        /// </summary>
        public static Sprite Icon() => Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);

        /// <summary>
        /// The context prompt (PlayerRig's), its displays' perk preview tooltips with their icon and texts.
        /// </summary>
        public static ContextController Context()
        {
            ContextController context = PlayerRig.Context();
            // Passing true includes displays on inactive objects, so hidden prompts get their
            // tooltips filled too.
            foreach (ContextDisplay display in context.GetComponentsInChildren<ContextDisplay>(true))
            {
                PlayerRig.Blank<PerkPreviewTooltip>(Host.Get<PerkPreviewTooltip>(display, "perkPreviewTooltip").gameObject);
            }
            return context;
        }

        /// <summary>
        /// A perk orb as the shrine prefab holds it: collider on the interactive layer, animator,
        /// light, particles, its effect and its icon cube.
        /// </summary>
        public static PerkOrb Orb(GameObject parent, string name, bool vendor = false)
        {
            // The sphere collider, animator and particle system are the orb's own components; the
            // fields below point back at them.
            GameObject go = Host.Child(parent, name, typeof(SphereCollider), typeof(Animator), typeof(ParticleSystem));
            go.layer = LayerUtility.InteractiveLayer;
            Host.Add<Interactive>(go, ("interactiveType", Interactive.InteractiveType.PerkOrb));
            GameObject cube = Host.Child(go, "IconCube", typeof(MeshRenderer));
            cube.GetComponent<MeshRenderer>().material = new Material((Shader)null);
            // The effect is a separate prefab named after the orb, such as "PerkOrb0Effect", and
            // is handed to the EffectsPlayer as its particle effect.
            ParticleSystem particles = Host.Prefab(name + "Effect", p => p.AddComponent<ParticleSystem>()).GetComponent<ParticleSystem>();
            // isPerkVendor carries the shrine's vendor flag to each orb.
            return Host.Add<PerkOrb>(go,
                ("orbAnimator", go.GetComponent<Animator>()),
                ("particle", go.GetComponent<ParticleSystem>()),
                ("colorLight", Host.Child(go, "Light", typeof(Light)).GetComponent<Light>()),
                ("orbCollider", go.GetComponent<SphereCollider>()),
                ("effectsPlayer", Host.Add<EffectsPlayer>(Host.Child(go, "Effects"), ("particleEffect", particles))),
                ("iconCubeRenderer", cube.GetComponent<MeshRenderer>()),
                ("isPerkVendor", vendor));
        }

        /// <summary>
        /// A perk shrine: a PerkOrbController over its orbs, with a reroller (or a vendor) beside it.
        /// </summary>
        public static PerkOrbController Shrine(Vector3 position, int orbs = 3, bool vendor = false)
        {
            // The orbs, reroller and controller are all built inside one Build callback, so the
            // shrine is complete when it is returned.
            GameObject shrine = Host.Build("PerkShrine", go =>
            {
                go.transform.position = position;
                var orbList = new PerkOrb[orbs];
                // Orbs are spaced 2 apart and centred for three: local x is -2, 0 and 2 for i = 0,
                // 1 and 2.
                for (int i = 0; i < orbs; i++)
                {
                    orbList[i] = Orb(go, "PerkOrb" + i, vendor);
                    orbList[i].transform.localPosition = new Vector3(i * 2 - 2, 0, 0);
                }
                // The reroller stands in front of the orbs, where a player at the origin touches it.
                GameObject reroller = Host.Child(go, "PerkReroller", typeof(BoxCollider), typeof(ParticleSystem));
                // Set in world space, so the reroller stays at z 0.2 wherever the shrine is; with
                // the shrine at z 3 it is still at the origin's edge.
                reroller.transform.position = new Vector3(0, 0, 0.2f);
                // A vendor shrine gets no reroller trigger, and the list of special perks is
                // empty.
                var controller = Host.Add<PerkOrbController>(go,
                    ("perkOrbs", orbList),
                    ("specialPerks", new PerkDataEquip.EquipPerkType[0]),
                    ("perkRerollerTrigger", vendor ? null : reroller.GetComponent<BoxCollider>()));
                // For a vendor the reroller child stays a bare collider and particle system, with
                // no Interactive and no PerkReroller.
                if (vendor)
                {
                    Host.Add<PerkVendor>(go, ("PerkOrbController", controller));
                }
                else
                {
                    // A normal shrine makes the reroller interactive and points it back at the
                    // same controller.
                    reroller.layer = LayerUtility.InteractiveLayer;
                    Host.Add<Interactive>(reroller, ("interactiveType", Interactive.InteractiveType.PerkReroller));
                    Host.Add<PerkReroller>(reroller,
                        ("PerkOrbController", controller),
                        ("TriggerCollider", reroller.GetComponent<BoxCollider>()),
                        ("Particles", reroller.GetComponent<ParticleSystem>()));
                }
            });
            return shrine.GetComponent<PerkOrbController>();
        }

        /// <summary>
        /// Loads a curse asset named after its enum value, e.g. "ChallengeOrbData/DurableEnemies".
        /// </summary>
        public static ChallengeOrbData Curse(ChallengeOrbData.ChallengeType type) => Resources.Load<ChallengeOrbData>("ChallengeOrbData/" + type);

        /// <summary>
        /// Loads a boon asset named after its enum value from ChallengeBuffData.
        /// </summary>
        public static ChallengeBuffData Boon(ChallengeBuffData.ChallengeBuff buff) => Resources.Load<ChallengeBuffData>("ChallengeBuffData/" + buff);

        /// <summary>
        /// The level's ChallengeOrbController (it gives back the saved orbs on Start).
        /// </summary>
        public static void OrbController()
        {
            // The component is added with no fields set.
            Host.Build("ChallengeOrbController", go => go.AddComponent<ChallengeOrbController>());
        }

        /// <summary>
        /// A challenge orb pickup at the position, its curse and boon set (or rolled when null).
        /// </summary>
        public static ChallengeOrb ChallengeOrb(Vector3 position, ChallengeOrbData curse = null, ChallengeBuffData boon = null)
        {
            // Null curse or boon arguments are stored as null in the orb's fields.
            return Host.Build("ChallengeOrb", go =>
            {
                go.transform.position = position;
                go.layer = LayerUtility.InteractiveLayer;
                go.AddComponent<SphereCollider>();
                Host.Add<Interactive>(go, ("interactiveType", Interactive.InteractiveType.ChallengeOrb));
                Host.Add<ChallengeOrb>(go, ("challengeOrbData", curse), ("challengeBuffData", boon));
            }).GetComponent<ChallengeOrb>();
        }

        /// <summary>
        /// A purging statue with its trigger, fire effect and glow.
        /// </summary>
        public static PurgingStatue PurgingStatue()
        {
            // The statue stands at z 5, apart from the origin.
            return Host.Build("PurgingStatue", go =>
            {
                go.layer = LayerUtility.InteractiveLayer;
                go.transform.position = new Vector3(0, 0, 5);
                Host.Add<Interactive>(go, ("interactiveType", Interactive.InteractiveType.PurgingStatue));
                // The box collider added here is also the trigger field, which ChallengeOrbTests
                // expects to be disabled after a purge.
                Host.Add<PurgingStatue>(go,
                    ("triggerCollider", go.AddComponent<BoxCollider>()),
                    ("fireEffect", Host.Child(go, "Fire", typeof(ParticleSystem)).GetComponent<ParticleSystem>()),
                    ("fireGlow", Host.Child(go, "Glow")));
            }).GetComponent<PurgingStatue>();
        }

        /// <summary>
        /// A crafting anvil (legendary or not) with two item platforms, where a player at the
        /// origin touches it.
        /// </summary>
        public static CraftingAnvil Anvil(bool legendary = false)
        {
            // The object's name follows the flag: "LegendaryAnvil" or "Anvil".
            return Host.Build(legendary ? "LegendaryAnvil" : "Anvil", go =>
            {
                go.transform.position = new Vector3(0, 0, 0.2f);
                go.layer = LayerUtility.InteractiveLayer;
                go.AddComponent<BoxCollider>();
                Host.Add<Interactive>(go, ("interactiveType", Interactive.InteractiveType.Anvil));
                // Each call adds a "Platform" child at local z 2, at the x given; the two are
                // built at -1 and 1.
                Transform Platform(float x)
                {
                    Transform t = Host.Child(go, "Platform").transform;
                    t.localPosition = new Vector3(x, 0, 2);
                    return t;
                }
                // The craftsman unlock is loaded from Resources through Unlock.
                Host.Add<CraftingAnvil>(go,
                    ("itemPlatformTransforms", new[] { Platform(-1), Platform(1) }),
                    ("legendaryAnvil", legendary),
                    ("wanderingCraftsman", Unlock("WanderingCraftsman")));
            }).GetComponent<CraftingAnvil>();
        }

        /// <summary>
        /// The level's quest pieces: the QuestController and the HUD's objective line.
        /// </summary>
        public static QuestObjectiveHUD Quests()
        {
            // The controller is added bare; the HUD built next is what the caller receives.
            Host.Build("QuestController", go => go.AddComponent<global::Quests.QuestController>());
            return Hud();
        }

        public static QuestObjectiveHUD Hud()
        {
            // The icon and text hang under Root, which is also stored as its own field.
            return Host.Build("QuestObjectiveHUD", go =>
            {
                GameObject root = Host.Child(go, "Root");
                Host.Add<QuestObjectiveHUD>(go,
                    ("ObjectiveIcon", Host.Child(root, "Icon", typeof(Image)).GetComponent<Image>()),
                    ("HUDText", Host.Child(root, "Text", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>()),
                    ("Root", root));
            }).GetComponent<QuestObjectiveHUD>();
        }

        /// <summary>
        /// A reward entry of the quest giver's dialogue.
        /// </summary>
        public static QuestRewardTab RewardTab(GameObject parent = null, string name = "QuestRewardTab")
        {
            // With no parent the tab becomes a root object; Unity's bool conversion treats a
            // destroyed parent as none. BgImages is an empty array.
            return Host.Build(name, go => Host.Add<QuestRewardTab>(go,
                ("RewardImage", Host.Child(go, "Image", typeof(Image)).GetComponent<Image>()),
                ("RewardTitle", Host.Child(go, "Title", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>()),
                ("SelectHighlight", Host.Child(go, "Highlight")),
                ("EquippedIndicator", Host.Child(go, "Equipped")),
                ("BgImages", new Image[0])), parent ? parent.transform : null).GetComponent<QuestRewardTab>();
        }

        /// <summary>
        /// The quest giver's dialogue window with its pools: three topic tabs, three sections, three
        /// reward tabs.
        /// </summary>
        public static DialogueUI DialogueUI()
        {
            return Host.Build("DialogueUI", go =>
            {
                GameObject canvas = Host.Child(go, "Canvas");
                TextMeshProUGUI Text(GameObject parent, string name) => Host.Child(parent, name, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
                Image Img(GameObject parent, string name) => Host.Child(parent, name, typeof(Image)).GetComponent<Image>();
                GameObject tabs = Host.Child(canvas, "Tabs"), sections = Host.Child(canvas, "Sections"), rewards = Host.Child(canvas, "Rewards");
                // Each pass adds one topic tab, one section and one reward tab, named with the
                // index 0 to 2 under their own parent.
                for (int i = 0; i < 3; i++)
                {
                    GameObject tab = Host.Child(tabs, "Tab" + i);
                    // Every tab carries its topic text, two highlights and the reward and
                    // new-dialogue indicators.
                    Host.Add<DialogueTab>(tab, ("TopicText", Text(tab, "Topic")), ("SelectHighlight", Img(tab, "Select")),
                        ("ActivateHighlight", Host.Child(tab, "Active")), ("QuestRewardIndicator", Host.Child(tab, "Reward")),
                        ("NewDialogueIndicator", Host.Child(tab, "New")));
                    GameObject section = Host.Child(sections, "Section" + i);
                    Host.Add<DialogueSection>(section, ("SectionText", Text(section, "Text")), ("SectionImage", Img(section, "Image")),
                        ("SelectHighlight", Host.Child(section, "Select")));
                    // Reward tabs come from RewardTab, parented under Rewards as "Reward0" to
                    // "Reward2".
                    RewardTab(rewards, "Reward" + i);
                }
                // The three parents handed over are the same objects the loop filled.
                Host.Add<DialogueUI>(go,
                    ("DialogueTabParent", tabs), ("DialogueBoxParent", sections), ("QuestRewardParent", rewards), ("CanvasRoot", canvas),
                    ("ScrollToSelection", Host.Child(canvas, "Scroll", typeof(UnityEngine.UI.Extensions.UIScrollToSelection)).GetComponent<UnityEngine.UI.Extensions.UIScrollToSelection>()),
                    ("DialogueContentVerticalLayoutGroup", Host.Child(sections, "Layout", typeof(VerticalLayoutGroup)).GetComponent<VerticalLayoutGroup>()),
                    ("SpeakerNameText", Text(canvas, "Speaker")), ("QuestDialogueText", Text(canvas, "Dialogue")), ("LevelText", Text(canvas, "Level")),
                    ("LevelBar", PlayerRig.Bar(canvas, "LevelBar")));
                // Inactive so the dialogue window starts closed.
                canvas.SetActive(false);
            }).GetComponent<DialogueUI>();
        }

        /// <summary>
        /// Helena, the quest giver, with her reward indicator and look per level.
        /// </summary>
        public static global::Quests.QuestGiver Helena()
        {
            // Two model variants are given, with empty dialogue data and no unlockable quests.
            return Host.Build("Helena", go => Host.Add<global::Quests.QuestGiver>(go,
                ("MyQuestGiver", global::Quests.QuestGiver.QuestGiverType.Helena),
                ("QuestRewardIndicator", Host.Child(go, "RewardIndicator")),
                ("LevelUpDing", Host.Child(go, "LevelUpDing")),
                ("LevelModelVariants", new[] { Host.Child(go, "Model0"), Host.Child(go, "Model1") }),
                ("DialogueData", new DialogueData[0]),
                ("UnlockableQuests", new Quests.UnlockableQuest[0]))).GetComponent<global::Quests.QuestGiver>();
        }

        /// <summary>
        /// The stats screen (closed) with its stat rows and its perk and challenge orb tab prefabs.
        /// </summary>
        public static StatsUI StatsScreen()
        {
            // Local helpers: each makes a named child with a text or an image and returns that
            // component.
            TextMeshProUGUI Text(GameObject parent, string name) => Host.Child(parent, name, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            Image Img(GameObject parent, string name) => Host.Child(parent, name, typeof(Image)).GetComponent<Image>();
            // The perk tab and orb tab are built as prefabs once and stored as the stats UI's tab
            // prefab fields.
            GameObject perkTab = Host.Prefab("PerkTab", go => Host.Add<PerkTab>(go,
                ("TitleText", Text(go, "Title")), ("LevelText", Text(go, "Level")), ("LevelParent", Host.Child(go, "LevelParent").transform),
                ("PerkImage", Img(go, "Image")), ("PerkBorder", Img(go, "Border")), ("SelectHighlight", Img(go, "Select"))));
            GameObject orbTab = Host.Prefab("ChallengeOrbTab", go => Host.Add<ChallengeOrbTab>(go,
                ("ChallengeNameText", Text(go, "Name")), ("ChallengeCurse", Img(go, "Curse")), ("ChallengeBuff", Img(go, "Buff")),
                ("ChallengeCurseBorder", Img(go, "CurseBorder")), ("SelectHighlight", Img(go, "Select"))));
            return Host.Build("StatsUI", go =>
            {
                GameObject canvas = Host.Child(go, "Canvas");
                StatsUI ui = go.AddComponent<StatsUI>();
                // Twelve field names, each given a StatTab from MenuRig with a durability bar and
                // stored into the StatsUI field of that name, so the names must match that class's
                // fields.
                foreach (string field in new[] { "weaponSlot1", "weaponSlot2", "helmet", "armor", "boots", "gloves", "health", "luck", "attack", "defense", "speed", "sinLevel" })
                {
                    StatTab tab = Tests.Menus.MenuRig.StatTab(canvas, field);
                    tab.DurabilityProgressBar = PlayerRig.Bar(tab.gameObject, "Durability");
                    Host.Set(ui, field, tab);
                }
                // The ability icon, text and tooltip, the two tab roots and the canvas are set by
                // field name in the same way.
                Host.Set(ui, "specialAbilityIcon", Img(canvas, "AbilityIcon"));
                Host.Set(ui, "specialAbilityText", Text(canvas, "AbilityText"));
                Host.Set(ui, "specialAbilityTooltip", Host.Child(canvas, "AbilityTooltip").AddComponent<SpecialAbilityTooltip>());
                Host.Set(ui, "challengeOrbTabRoot", Host.Child(canvas, "Orbs").transform);
                Host.Set(ui, "perkTabsRoot", Host.Child(canvas, "Perks").transform);
                Host.Set(ui, "perkTabPrefab", perkTab.GetComponent<PerkTab>());
                Host.Set(ui, "challengeOrbTabPrefab", orbTab.GetComponent<ChallengeOrbTab>());
                Host.Set(ui, "canvasRoot", canvas);
                // Inactive so the stats screen starts closed.
                canvas.SetActive(false);
            }).GetComponent<StatsUI>();
        }
    }
}
