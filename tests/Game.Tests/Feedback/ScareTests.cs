/*
 * Tests scare triggers against a full player scene: a despawn scare on entry, a danger zone's
 * slow, a dead guard, a hanging man, a grab, and despawn rolls. The constructor builds the global,
 * session, sound and player rigs, then the SfxPlayer and the ScareController, and runs three
 * frames. Trigger builds a two-unit trigger box with an Animator child and lets each test add its
 * scare component. Random.InitState seeds make the despawn rolls repeatable, and WaitForCooldown
 * steps whole seconds until ScareController reports that a scare is ready.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

namespace Tests.Feedback
{
    public class ScareTests : GameTest
    {
        public ScareTests()
        {
            GameRig.Global();
            GameRig.Session();
            FeedbackRig.SoundBridge();
            PlayerRig.Build();
            // Last: a blank SfxGroup the rigs make (its OnEnable) would drop its subscription.
            FeedbackRig.SfxPlayer();
            // The controller is built after the player and sound rigs, and the three frames that
            // follow let the whole scene start up before any test acts.
            Host.Build("ScareController", go => go.AddComponent<ScareController>());
            Engine.Run(3);
        }

        /// <summary>A scare's trigger volume around the given point, with an Animator child.</summary>
        private static GameObject Trigger(string name, Vector3 position, System.Action<GameObject> setup)
        {
            return Host.Build(name, go =>
            {
                go.transform.position = position;
                var box = go.AddComponent<BoxCollider>();
                box.isTrigger = true;
                // The box is two units on each side around the point, so warping the player to the
                // point puts it inside.
                box.size = Vector3.one * 2f;
                Host.Child(go, "Model", typeof(Animator));
                setup(go);
            });
        }

        private static void WaitForCooldown()
        {
            // Steps one second at a time for at most 121 seconds and stops as soon as a scare is
            // ready, so the tests do not depend on the exact cooldown.
            for (int i = 0; i < 121 && !ScareController.ScareReady; i++)
            {
                Engine.Step(1f);
            }
        }

        [Fact]
        public void A_despawn_scare_fires_when_the_player_walks_in_once_the_cooldown_is_over_and_ends()
        {
            GameObject shown = Host.Build("Apparition", null, active: false);
            GameObject scare = Trigger("ActivateScare", new Vector3(0f, 0f, 10f), go => Host.Add<ActivateScare>(go,
                ("triggerOdds", 1), ("gameObj", shown), ("deactivateAfterTime", true), ("deactivateTime", 3f)));
            // triggerOdds is 1, and the scare is set to hide the apparition again three seconds
            // after showing it.
            scare.GetComponent<ActivateScare>().DespawnScare = true;
            Engine.Run(2);

            // Before the cooldown the player walks in and out: nothing.
            PlayerLogic.PlayerMovementController.Warp(scare.transform.position);
            Engine.Run(3);
            // Entering before the cooldown has ended must leave the apparition hidden.
            Assert.False(shown.activeSelf);
            PlayerLogic.PlayerMovementController.Warp(Vector3.zero);
            Engine.Run(3);

            WaitForCooldown();
            Assert.True(ScareController.ScareReady);
            PlayerLogic.PlayerMovementController.Warp(scare.transform.position);
            Engine.Run(3);
            // Once the cooldown is over, entering shows the apparition and uses up the scare's
            // readiness.
            Assert.True(shown.activeSelf);
            Assert.False(ScareController.ScareReady);

            // 3.1 seconds passes the three-second deactivate time, and the extra step lets the
            // deactivation take effect.
            Engine.Step(3.1f);
            Engine.Step();
            Assert.False(shown.activeSelf);
            AssertNoExceptions();
        }

        [Theory]
        [InlineData(false, 1f)]
        [InlineData(true, 0.5f)]
        public void A_danger_zone_slows_the_player_only_under_the_jump_scare_slow_curse(bool cursed, float multiplier)
        {
            if (cursed)
            {
                // The curse is added as challenge orb data paired with an attack boost; only the
                // curse is expected to change the horrified speed.
                PlayerLogic.Player.PlayerStats.ChallengeOrbPickUpDatum.Add(new ChallengeOrbs.ChallengeOrbPickUpData(
                    Perks.PerkRig.Curse(ChallengeOrbs.ChallengeOrbData.ChallengeType.JumpScareSlow),
                    Perks.PerkRig.Boon(ChallengeOrbs.ChallengeBuffData.ChallengeBuff.AttackBoost), 20));
            }
            var scare = Trigger("HangingTrigger", new Vector3(0f, 0f, 10f), go => Host.Add<HangingTrigger>(go)).GetComponent<JumpScare>();

            // Horrifying sets the speed multiplier within one step, 0.5 under the curse and 1
            // without it; releasing returns it to 1.
            ScareController.HorrifyPlayer(scare, true);
            Engine.Step();
            Assert.Equal(multiplier, ScareController.HorrifiedSpeedMultiplier);
            ScareController.HorrifyPlayer(scare, false);
            Engine.Step();
            Assert.Equal(1f, ScareController.HorrifiedSpeedMultiplier);
            AssertNoExceptions();
        }

        [Fact]
        public void A_dead_guard_flips_once_then_its_scare_shows_the_red_face()
        {
            GameObject redFace = Host.Build("RedFace", null, active: false);
            GameObject guard = Trigger("DeadGuard", new Vector3(0f, 0f, 10f), go =>
            {
                // The guard's own trigger box becomes its ScareTrigger, while the Flip child's
                // collider is the trigger that flips the body.
                var flip = Host.Child(go, "Flip", typeof(BoxCollider)).GetComponent<BoxCollider>();
                var spawner = Host.Add<WeaponSpawner>(Host.Child(go, "Spawner"));
                var emission = Host.Add<EmissionLerp>(go, ("emissiveMaterials", new MeshRenderer[0]), ("emissiveMaterialsSkinned", new SkinnedMeshRenderer[0]));
                var dead = Host.Add<DeadGuard>(go, ("alwaysTrigger", true));
                dead.RedFace = redFace;
                dead.FlipBodyTrigger = flip;
                dead.ScareTrigger = go.GetComponent<BoxCollider>();
                dead.WeaponSpawner = spawner;
                dead.EmissionLerp = emission;
            });
            var deadGuard = guard.GetComponent<DeadGuard>();
            // Before the check, the scare trigger is off and the emission is still running.
            Assert.False(deadGuard.ScareTrigger.enabled);
            Assert.True(deadGuard.EmissionLerp.enabled);
            Engine.Step(0.2f);

            // Check flips the guard: the scare trigger and weapon spawner turn on, the flip
            // trigger and emission turn off, and the armor pickup sound plays once.
            deadGuard.Check();
            Assert.True(deadGuard.ScareTrigger.enabled && deadGuard.WeaponSpawner.enabled);
            Assert.False(deadGuard.FlipBodyTrigger.enabled || deadGuard.EmissionLerp.enabled);
            Assert.Single(FeedbackRig.Playing(SoundBridge.Hooks.ArmorPickUpSfx));

            // Marking the guard as a despawn scare lets its trigger show the red face when the
            // player walks in.
            deadGuard.DespawnScare = true;
            PlayerLogic.PlayerMovementController.Warp(guard.transform.position);
            Engine.Run(3);
            Assert.True(redFace.activeSelf);
            AssertNoExceptions();
        }

        [Fact]
        public void A_hanging_man_always_triggered_drops_on_enter_with_its_sound()
        {
            GameObject man = Host.Build("HangingMan", null, active: false);
            GameObject trigger = Trigger("HangingTrigger", new Vector3(0f, 0f, 10f), go =>
                Host.Add<HangingTrigger>(go, ("hangingMan", man), ("alwaysTrigger", true)));
            trigger.GetComponent<HangingTrigger>().DespawnScare = true;
            Engine.Step(0.2f);

            PlayerLogic.PlayerMovementController.Warp(trigger.transform.position);
            Engine.Run(3);
            Assert.True(man.activeSelf);
            // The hanging man's sound must play on a single source parented to the man's own
            // transform.
            Assert.Same(man.transform, Assert.Single(FeedbackRig.Playing(SoundBridge.Hooks.HangingManSfx)).transform.parent);
            AssertNoExceptions();
        }

        [Fact]
        public void Disabling_a_scare_while_it_grabs_the_player_releases_the_player()
        {
            // The grab picks a camera effect and raises the session's ambient occlusion.
            Host.Set(Object.FindObjectOfType<PlayerLogic.Player>(), "jumpScareCameraEffects",
                new Colorful.BaseEffect[] { Host.Build("ScareEffect", go => go.AddComponent<Colorful.FastVignette>()).GetComponent<Colorful.FastVignette>() });
            var profile = ScriptableObject.CreateInstance<PostProcessProfile>();
            profile.AddSettings<AmbientOcclusion>();
            Host.Set(Object.FindObjectOfType<GameSession>(), "postProcessVolume",
                Host.Build("Volume", go => Host.Add<PostProcessVolume>(go, ("sharedProfile", profile))).GetComponent<PostProcessVolume>());
            // With an enemy hit receiver the scare grabs the player straight away on entry.
            GameObject trigger = Trigger("HangingTrigger", new Vector3(0f, 0f, 10f), go => Host.Add<HangingTrigger>(go,
                ("alwaysTrigger", true), ("enemyHitReceiver", Host.Add<EnemyLogic.EnemyHitReceiver>(Host.Child(go, "Enemy")))));
            Engine.Step(0.2f);

            PlayerLogic.PlayerMovementController.Warp(trigger.transform.position);
            // Entering the trigger must grab the player within five steps, which takes away input
            // and the player's collider.
            Assert.True(Host.StepUntil(() => ScareController.SpookGrabbed, 5));
            Assert.False(InputManager.InputsEnabled);
            Assert.False(PlayerLogic.Player.PlayerCollider.enabled);

            // Deactivating the trigger mid-grab must, within two frames, release the player and
            // restore input and the collider.
            trigger.SetActive(false);
            Engine.Run(2);
            Assert.False(ScareController.SpookGrabbed);
            Assert.True(InputManager.InputsEnabled);
            Assert.True(PlayerLogic.Player.PlayerCollider.enabled);
            AssertNoExceptions();
        }

        /// <summary>
        /// A despawn scare beside a hanging-man scare: on a despawn roll the clip hides the enemy
        /// and drops a reward (its events), and stops its animator.
        /// </summary>
        private static DespawnScare Despawner(out JumpScare scare, out GameObject enemy, out Animator animator)
        {
            // The chained assignments fill the out parameters and local copies at once, because
            // the lambda below cannot capture out parameters.
            JumpScare jumpScare = scare = Trigger("HangingTrigger", new Vector3(0f, 0f, 10f), go => Host.Add<HangingTrigger>(go)).GetComponent<JumpScare>();
            GameObject body = enemy = Host.Build("Enemy", null);
            Animator clip = animator = Host.Child(body, "Model", typeof(Animator)).GetComponent<Animator>();
            return Host.Build("DespawnScare", go => Host.Add<DespawnScare>(go,
                ("scareToDespawn", jumpScare), ("objectToDisable", body), ("animatorToDisable", clip))).GetComponent<DespawnScare>();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void A_despawn_scare_rolls_three_in_four_to_despawn_its_scare_but_never_while_scares_are_tested(bool testScares)
        {
            // testScares is set before any despawner is built or stepped.
            Host.Set(Object.FindObjectOfType<ScareController>(), "testScares", testScares);
            // A fixed seed makes the 200 rolls repeatable; at three in four about 150 should
            // despawn, and 140 to 160 is accepted.
            Random.InitState(5);
            var scares = new JumpScare[200];
            for (int i = 0; i < scares.Length; i++)
            {
                Despawner(out scares[i], out _, out _);
            }
            // A single step lets every despawner make its roll.
            Engine.Step();

            int despawned = System.Linq.Enumerable.Count(scares, s => s.DespawnScare);
            if (testScares)
            {
                Assert.Equal(0, despawned);
            }
            else
            {
                Assert.InRange(despawned, 140, 160);
            }
            AssertNoExceptions();
        }

        [Theory]
        [InlineData(2, true)]
        [InlineData(1, false)]
        public void The_despawn_clips_events_hide_the_enemy_drop_equipment_and_stop_the_animator_only_after_a_despawn_roll(int seed, bool despawn)
        {
            Tests.Rooms.RoomsRig.Singletons();
            Tests.Rooms.RoomsRig.Loot(new[] { Tests.Rooms.RoomsRig.EquipmentPrefab("Helm", Equipment.EquipmentType.Helmet) }, new GameObject[0]);
            // Per the InlineData, seed 2 must roll a despawn and seed 1 must not; the loot table
            // holds one helmet, so a reward shows up as one Equipment.
            Random.InitState(seed);
            DespawnScare despawner = Despawner(out JumpScare scare, out GameObject enemy, out Animator animator);
            Engine.Step();
            Assert.Equal(despawn, scare.DespawnScare);

            // The clip's event handlers are called directly; without a despawn roll they must
            // change nothing.
            despawner.DespawnEnemyAndSpawnReward();
            despawner.DisableAnimator();
            Engine.Run(2);

            // With a despawn the enemy and its animator end up off and one helmet drops; without
            // one, everything stays as it was built.
            Assert.Equal(!despawn, enemy.activeSelf);
            Assert.Equal(!despawn, animator.enabled);
            Assert.Equal(despawn ? 1 : 0, Object.FindObjectsOfType<Equipment>().Length);
            AssertNoExceptions();
        }
    }
}
