/*
 * Tests the sound-effect path, in which an SfxGroup asked to play picks one of its options and
 * sounds it through an AudioSource taken from the SfxPlayer's pool. Each test builds the SfxPlayer
 * with FeedbackRig before anything plays, then reads FeedbackRig.Playing() to see what is
 * sounding. The tests cover where the source sits, that an option is not repeated twice running,
 * how a repeated request is dropped, what happens when a group asset is created late, and
 * RandomPitch on enable.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests.Feedback
{
    public class SoundTests : GameTest
    {
        [Fact]
        public void A_group_named_by_the_bridge_plays_an_option_through_a_pooled_source()
        {
            // The SfxPlayer is built before any Play call, so its subscription is in place when
            // the bridge's group plays.
            FeedbackRig.SfxPlayer();
            FeedbackRig.SoundBridge();
            var target = new GameObject("Target").transform;

            // The position is given in world space, and the target becomes the source's parent.
            SoundBridge.Hooks.FootstepsSfx.Play(new Vector3(1f, 2f, 3f), target);

            AudioSource source = Assert.Single(FeedbackRig.Playing());
            Assert.Same(target, source.transform.parent);
            Assert.Equal(new Vector3(1f, 2f, 3f), source.transform.position);
            Assert.Contains(SoundBridge.Hooks.FootstepsSfx.SfxOptions, o => o.AudioClip == source.clip);
            // The exact volume and the 0.9 to 1.1 pitch band are what this FootstepsSfx group
            // yields, so a change to the asset changes these expectations.
            Assert.Equal(0.8f, source.volume);
            Assert.InRange(source.pitch, 0.9f, 1.1f);

            // When the clip ends the source goes back to its pool, off.
            Engine.Run(70);
            Assert.Empty(FeedbackRig.Playing());
            Assert.False(source.gameObject.activeSelf);
            AssertNoExceptions();
        }

        [Fact]
        public void The_same_option_never_plays_twice_running()
        {
            FeedbackRig.SfxPlayer();
            // A fixed seed makes the 20 picks the same on every run.
            Random.InitState(3);
            SfxGroup footsteps = Resources.Load<SfxGroup>("SfxGroups/FootstepsSfx");
            AudioClip last = null;
            for (int i = 0; i < 20; i++)
            {
                footsteps.Play();
                // Sources from earlier loops may still be sounding, so the one with the smallest
                // playback time is the one that has just started.
                AudioClip clip = FeedbackRig.Playing().OrderBy(s => s.time).First().clip;
                // On the first loop last is null, so any clip passes.
                Assert.NotSame(last, clip);
                last = clip;
                // Each 0.2 s step keeps requests further apart than the 0.1 s drop window, so no
                // request is dropped and the check sees every pick.
                Engine.Step(0.2f);
            }
            AssertNoExceptions();
        }

        [Fact]
        public void An_option_asked_again_within_a_tenth_of_a_second_is_dropped()
        {
            FeedbackRig.SfxPlayer();
            SfxGroup explosion = Resources.Load<SfxGroup>("SfxGroups/ExplosionSfx");

            explosion.Play();
            Engine.Step(0.05f);
            // Only 0.05 s after the first request, so this one falls inside the window and no
            // second source starts.
            explosion.Play();
            Assert.Single(FeedbackRig.Playing());

            // The total is now 0.11 s, past the 0.1 s window, so the next request plays while the
            // first is still sounding, and two sources are found.
            Engine.Step(0.06f);
            explosion.Play();
            Assert.Equal(2, FeedbackRig.Playing().Length);
            AssertNoExceptions();
        }

        [Fact]
        public void A_group_asset_enabled_after_the_SfxPlayer_subscribed_does_not_silence_it()
        {
            FeedbackRig.SfxPlayer();
            SfxGroup explosion = Resources.Load<SfxGroup>("SfxGroups/ExplosionSfx");

            // Another SfxGroup asset comes into being later, as when a new scene loads its assets.
            ScriptableObject.CreateInstance<SfxGroup>();

            // The group still reaches the SfxPlayer and plays one of its own options after the new
            // asset was enabled.
            explosion.Play();
            AudioSource source = Assert.Single(FeedbackRig.Playing());
            Assert.Contains(explosion.SfxOptions, o => o.AudioClip == source.clip);
            AssertNoExceptions();
        }

        [Fact]
        public void RandomPitch_sets_a_pitch_in_its_range_on_enable()
        {
            // Seeded so the pitch picked on enable is the same on every run.
            Random.InitState(7);
            GameObject go = Host.Build("Torch", g =>
            {
                g.AddComponent<AudioSource>();
                // Host.Add sets the component's fields by name before it wakes.
                Host.Add<RandomPitch>(g, ("eventType", 1), ("PitchMinMax", new Vector2(1.2f, 1.4f)));
            });

            // Read straight after Build with no engine step, so the pitch is already set by the
            // time Build returns.
            Assert.InRange(go.GetComponent<AudioSource>().pitch, 1.2f, 1.4f);
            AssertNoExceptions();
        }
    }
}
