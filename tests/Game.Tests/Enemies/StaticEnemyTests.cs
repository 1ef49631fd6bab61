/*
 * Builds enemies from bare GameObjects in code and steps the engine frame by frame to check their
 * animator states. Model and Body give each enemy an Animator child and a torso with hit
 * components, and they must run inside the build callback before the behaviour component is added.
 * InState reads the first Animator under a component and accepts either its current or its pending
 * state, so a check passes while a transition is under way. The first test walks the player into a
 * turret's range; the second confirms a training option through a reward tab and waits for the
 * dummy to reach the matching state.
 */
using System.Collections.Generic;
using EnemyLogic;
using HitDetection;
using Quests;
using StatusLogic;
using UI;
using UnityEngine;
using Xunit;

namespace Tests.Enemies
{
    public class StaticEnemyTests : GameTest
    {
        /// <summary>
        /// Adds a Model child whose Animator controller starts in defaultState; InState finds this
        /// Animator through GetComponentInChildren, so it should be the only Animator under the
        /// enemy.
        /// </summary>
        private static Animator Model(GameObject go, string defaultState)
        {
            var animator = Host.Child(go, "Model", typeof(Animator)).GetComponent<Animator>();
            animator.runtimeAnimatorController = EnemyRig.Controller(defaultState);
            return animator;
        }

        private static void Body(GameObject go)
        {
            // The torso gets a Rigidbody, a flash with no renderers and a hurtbox with an empty
            // receiver list; the HitReceiver child below carries the collider that the turret test
            // expects to be switched on and off.
            GameObject torso = Host.Child(go, "Torso", typeof(Rigidbody));
            Host.Add<HitFlash>(torso, ("renderers", new Renderer[0]));
            Host.Add<Hurtbox>(torso, ("hitReceivers", new List<HitReceiver>()));
            Host.Child(torso, "HitReceiver", typeof(BoxCollider), typeof(Rigidbody), typeof(HitReceiver));
            BodyPart part = Host.Add<BodyPart>(torso, ("severedLimbColliders", new Collider[0]), ("severedLimbRenderers", new Renderer[0]),
                ("objectsShownOnSever", new GameObject[0]), ("objectsHiddenOnSever", new GameObject[0]));
            // EnemyHitReceiver sits on the root and points at the torso part with no legs; empty
            // arrays and lists are passed so that none of these serialized fields is left null.
            Host.Add<EnemyHitReceiver>(go, ("hitColorData", ScriptableObject.CreateInstance<HitColorData>()), ("torso", part),
                ("legs", new BodyPart[0]), ("DeathUnityEvent", new UnityEngine.Events.UnityEvent()));
            Host.Add<StatusReceiverSlow>(go);
        }

        /// <summary>
        /// Checking the next state as well as the current one lets an assertion pass on a frame
        /// where a transition has begun but not finished.
        /// </summary>
        private static bool InState(Component c, string state) =>
            c.GetComponentInChildren<Animator>().GetNextAnimatorStateInfo(0).IsName(state) || c.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state);

        [Fact]
        public void StaticEnemyWakesInRangeThenAttacks()
        {
            GameRig.Global();
            GameRig.Session();
            PlayerLogic.Player player = PlayerRig.Build(new Vector3(0f, 0f, 3f));
            // Host.Prefab builds a template and Instantiate clones it, so the turret goes through
            // instantiation rather than being assembled in place.
            StaticEnemyBehaviour turret = Object.Instantiate(Host.Prefab("Turret", go =>
            {
                Model(go, "Dormant");
                Body(go);
                go.AddComponent<HitFilter>();
                Host.Add<StaticEnemyBehaviour>(go, ("awakeSfx", ScriptableObject.CreateInstance<SfxGroup>()), ("awakeBehaviours", new Behaviour[0]),
                    ("attackOptions", new AnimationOption[0]), ("hitOptions", new AnimationOption[0]));
            }).GetComponent<StaticEnemyBehaviour>());
            Engine.Run(10);
            // After ten frames with the player three units away, the turret stays dormant with its
            // hit collider off, so it cannot be struck while asleep.
            Assert.True(InState(turret, "Dormant"));
            Assert.False(turret.GetComponentInChildren<HitReceiver>().MyCollider.enabled);

            // At 0.8 units the player is within wake range; one Step must be enough to wake the
            // turret and enable its collider.
            player.transform.position = new Vector3(0f, 0f, 0.8f);
            Engine.Step();
            Assert.True(InState(turret, "Awake"));
            Assert.True(turret.GetComponentInChildren<HitReceiver>().MyCollider.enabled);
            // StepUntil steps at most 300 frames and returns whether the condition held, so the
            // attack must begin within that window.
            Assert.True(Host.StepUntil(() => InState(turret, "Attack"), 300));
            AssertNoExceptions();
        }

        /// <summary>
        /// Each dialogue option maps to one expected state: aggressive to Attack, defensive to
        /// Block and passive to Idle.
        /// </summary>
        [Theory]
        [InlineData(QuestGiver.QuestGiverDialogueOptionType.TrainingAggressive, "Attack")]
        [InlineData(QuestGiver.QuestGiverDialogueOptionType.TrainingDefensive, "Block")]
        [InlineData(QuestGiver.QuestGiverDialogueOptionType.TrainingPassive, "Idle")]
        public void TrainingDummyFollowsChosenOption(QuestGiver.QuestGiverDialogueOptionType option, string state)
        {
            GameRig.Global();
            GameRig.Session();
            // The trainer gets one attack option, default speed and guard data, and an
            // AttackWarning child.
            TrainerBehaviour dummy = Host.Build("Trainer", go =>
            {
                Model(go, "Idle");
                Body(go);
                Host.Add<AttackWarning>(Host.Child(go, "AttackWarning"), ("gameObjectsToDisable", new GameObject[0]));
                Host.Add<TrainerBehaviour>(go, ("hitOptions", new AnimationOption[0]), ("attackOptions", new[] { EnemyRig.Attack(0.5f) }),
                    ("animSpeedMultipliers", new EnemyLogic.Data.AnimSpeedMultipliers()), ("guardData", new EnemyLogic.Data.GuardData()));
            }).GetComponent<TrainerBehaviour>();
            PlayerRig.Build(new Vector3(0f, 0f, 2f));
            Engine.Run(5);

            // The trainer's dialogue tab, confirmed.
            var tab = Host.Build("TrainingTab", go => Host.Add<QuestRewardTab>(go, ("SelectHighlight", Host.Child(go, "Highlight")), ("EquippedIndicator", Host.Child(go, "Equipped")))).GetComponent<QuestRewardTab>();
            // The tab is given only the option type; ClaimReward is the path that has to carry the
            // choice to the trainer, and 90 frames are left for the animator to settle.
            tab.QuestGiverDialogueOptionType = option;
            tab.ClaimReward();
            Engine.Run(90);

            Assert.True(InState(dummy, state));
            AssertNoExceptions();
        }
    }
}
