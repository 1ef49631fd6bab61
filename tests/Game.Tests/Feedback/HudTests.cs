/*
 * Checks HUD widgets against a built player: the essence counter's easing, threat arrows, hit
 * markers and floor plate blocks. Player sets up the global and session rigs and a player, then
 * runs three frames. PlayerRig.Hud builds a widget with its serialized fields set by name, and
 * Host.Get reads private fields back. The tests drive each widget through its static entry points
 * and then inspect the objects those calls changed.
 */
using System.Linq;
using HitDetection;
using PlayerLogic;
using TMPro;
using UI;
using UnityEngine;
using Xunit;

namespace Tests.Feedback
{
    public class HudTests : GameTest
    {
        private static void Player()
        {
            GameRig.Global();
            GameRig.Session();
            PlayerRig.Build();
            Engine.Run(3);
        }

        [Fact]
        public void The_essence_counter_eases_to_the_new_essence_over_two_seconds()
        {
            Player();
            CurrencyUI currency = PlayerRig.Hud<CurrencyUI>();
            TextMeshProUGUI text = Host.Get<TextMeshProUGUI>(currency, "essenceText");
            int before = PlayerInventory.Essence;
            // The 150 frames let the counter settle on the starting essence before the gain is
            // added.
            Engine.Run(150);

            PlayerLogic.Player.PlayerInventory.AddEssence(100);
            // The floating text shows the gain immediately, before the counter itself moves.
            Assert.Equal("+100", Host.Get<TextMeshProUGUI>(currency, "essenceFloatingText").text);
            Engine.Run(60);
            // After 60 frames the counter must be 45 to 55 above the starting value, about
            // halfway; after 70 more it must show the full total exactly.
            Assert.InRange(int.Parse(text.text), before + 45, before + 55);
            Engine.Run(70);
            Assert.Equal($"{before + 100}", text.text);
            AssertNoExceptions();
        }

        [Fact]
        public void Threat_arrows_point_at_their_source_one_per_source_three_at_most()
        {
            Player();
            DirectionalIndicator Arrow() => Host.Prefab("Arrow", go =>
            {
                var arrow = go.AddComponent<DirectionalIndicator>();
                arrow.Pivot = Host.Child(go, "Pivot").transform;
            }).GetComponent<DirectionalIndicator>();
            DirectionalIndicatorUI hud = PlayerRig.Hud<DirectionalIndicatorUI>(("damageIndicatorPrefab", Arrow()), ("scareIndicatorPrefab", Arrow()));
            Transform scareArrows = Host.Get<Transform>(hud, "scareIndicatorParent");
            // The target lies five units to the camera's right, so an arrow pointing at it must
            // face along world right.
            Vector3 right = PlayerLogic.Player.PlayerCam.transform.position + PlayerLogic.Player.PlayerCam.transform.right * 5f;
            // Four distinct objects serve as sources, one more than the three arrows the HUD
            // allows.
            object[] sources = { new object(), new object(), new object(), new object() };

            DirectionalIndicatorUI.AddScareIndicator(sources[0], right);
            // Adding the same source a second time must reuse its arrow, which leaves a single
            // child.
            DirectionalIndicatorUI.AddScareIndicator(sources[0], right);
            DirectionalIndicator arrow = scareArrows.GetComponentInChildren<DirectionalIndicator>();
            Assert.Equal(1, scareArrows.childCount);
            Assert.True((arrow.Pivot.right - Vector3.right).magnitude < 0.01f);

            foreach (object source in sources.Skip(1))
            {
                DirectionalIndicatorUI.AddScareIndicator(source, right);
            }
            // The three further sources fill the limit: three arrows exist and the fourth source
            // gets none.
            Assert.Equal(3, scareArrows.GetComponentsInChildren<DirectionalIndicator>().Length);
            Assert.DoesNotContain(scareArrows.GetComponentsInChildren<DirectionalIndicator>(), a => a.Source == sources[3]);

            // A freed arrow is the next source's.
            DirectionalIndicatorUI.RemoveScareIndicator(sources[0]);
            // Removing a source deactivates its arrow rather than destroying it, and the next add
            // reuses that same arrow for the waiting source.
            Assert.False(arrow.gameObject.activeSelf);
            DirectionalIndicatorUI.AddScareIndicator(sources[3], right);
            Assert.Same(sources[3], arrow.Source);
            // Scare arrows must never appear under the damage arrow parent.
            Assert.Empty(Host.Get<Transform>(hud, "damageIndicatorParent").GetComponentsInChildren<DirectionalIndicator>());
            AssertNoExceptions();
        }

        [Fact]
        public void A_hit_marker_shows_the_latest_hit_kind_then_clears()
        {
            GameRig.Global();
            FeedbackRig.SoundBridge();
            FeedbackRig.SfxPlayer();
            // The crit and block sounds are the SoundBridge hooks that the rig loaded from the
            // SfxGroups resources.
            HitMarkerUI hud = PlayerRig.Hud<HitMarkerUI>(("critSfx", SoundBridge.Hooks.CriticalHitSfx), ("blockSfx", SoundBridge.Hooks.BlockSfx));
            GameObject Marker(string name) => Host.Get<GameObject>(hud, name);

            HitMarkerUI.ActivateHitMarker(new HitData { Crit = true });
            // A crit shows the crit marker with a red centre and plays exactly one crit sound.
            Assert.True(Marker("hitMarkerCrit").activeSelf);
            Assert.Equal(Color.red, Host.Get<UnityEngine.UI.Image>(hud, "hitMarkerCritCenter").color);
            Assert.Single(FeedbackRig.Playing(SoundBridge.Hooks.CriticalHitSfx));

            // A blocked crit shows only the block marker.
            Engine.Step(0.15f);
            HitMarkerUI.ActivateHitMarker(new HitData { Crit = true, Blocked = true });
            Assert.Equal(new[] { false, true }, new[] { Marker("hitMarkerCrit").activeSelf, Marker("hitMarkerBlock").activeSelf });
            Assert.Single(FeedbackRig.Playing(SoundBridge.Hooks.BlockSfx));
            // The block marker is still shown 0.15 seconds after the block and is gone by 0.25
            // seconds.
            Engine.Step(0.15f);
            Assert.True(Marker("hitMarkerBlock").activeSelf);
            Engine.Step(0.1f);
            Assert.False(Marker("hitMarkerBlock").activeSelf);
            AssertNoExceptions();
        }

        [Fact]
        public void Floor_plate_blocks_show_to_the_room_count_and_light_in_order()
        {
            FloorPlateBlock Block(int i) => Host.Build("Block" + i, go =>
            {
                var block = go.AddComponent<FloorPlateBlock>();
                block.MyCanvasGroup = go.AddComponent<CanvasGroup>();
                block.MyAnimator = go.AddComponent<Animator>();
            }).GetComponent<FloorPlateBlock>();
            FloorPlateBlock[] blocks = Enumerable.Range(0, 3).Select(Block).ToArray();
            PlayerRig.Hud<FloorPlateUI>(("floorPlateBlocks", blocks));

            // Initialize(2) shows only as many blocks as the count, so the third block is hidden.
            FloorPlateUI.Initialize(2);
            Assert.Equal(new[] { true, true, false }, blocks.Select(b => b.gameObject.activeSelf));
            FloorPlateUI.TriggerFloorPlate();
            FloorPlateUI.TriggerFloorPlate();
            FloorPlateUI.TriggerFloorPlate();
            // Three triggers light only the two shown blocks, in order, and a lit block sits at
            // alpha 0.8.
            Assert.Equal(new[] { true, true, false }, blocks.Select(b => b.Activated));
            Assert.Equal(0.8f, blocks[0].MyCanvasGroup.alpha);

            FloorPlateUI.PlayFinishedAnimation();
            // The finished animation enables the animators of the shown blocks and leaves the
            // hidden one off.
            Assert.Equal(new[] { true, true, false }, blocks.Select(b => b.MyAnimator.enabled));
            AssertNoExceptions();
        }
    }
}
