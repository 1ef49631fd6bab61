/*
 * Tests visual and on-screen feedback by building small objects in code and stepping the engine:
 * hit flashes and emission fades on materials, blood decals from a hit, dungeon fog, and resource
 * pickup particles. Part and Glow use the same emission property ID, so the colour a test reads
 * back is the one HitFlash writes. Several tests step by explicit seconds, which lets them assert
 * exact colours partway through a fade.
 */
using System.Linq;
using ch.sycoforge.Decal;
using Coffee.UIExtensions;
using UI;
using UnityEngine;
using Xunit;

namespace Tests.Feedback
{
    public class EffectsTests : GameTest
    {
        /// <summary>
        /// Property IDs are resolved once and passed to HitFlash.Initialize, so the flash and the
        /// assertions address the same shader properties.
        /// </summary>
        private static readonly int BaseColor = Shader.PropertyToID("_BaseColor");
        private static readonly int Emission = Shader.PropertyToID("_EmissionColor");

        /// <summary>A body part's HitFlash over one renderer whose material glows in the given colour.</summary>
        private static HitFlash Part(string name, Color glow)
        {
            return Host.Build(name, go =>
            {
                var renderer = go.AddComponent<MeshRenderer>();
                // The material is built without a shader; the tests only set and read back its
                // emission colour.
                renderer.sharedMaterial = new Material((Shader)null);
                renderer.sharedMaterial.SetColor(Emission, glow);
                Host.Add<HitFlash>(go, ("renderers", new Renderer[] { renderer }));
            }).GetComponent<HitFlash>();
        }

        /// <summary>
        /// Reads the emission colour from the part's renderer, which is the value that HitFlash and
        /// EmissionLerp change.
        /// </summary>
        private static Color Glow(Component part) => part.GetComponent<Renderer>().GetMaterialColor(Emission);

        [Fact]
        public void A_hit_flash_lights_the_part_and_fades_back_to_its_own_glow()
        {
            HitFlash first = Part("Torso", Color.red);
            HitFlash second = Part("Head", Color.green);
            first.Initialize(BaseColor, Emission);
            first.Flash(Color.yellow);
            Engine.Run(20);
            // Twenty frames after the flash it has finished: HitFlash has disabled itself and the
            // glow is back to red, the colour it had before.
            Assert.False(first.enabled);
            Assert.Equal(Color.red, Glow(first));

            // As a body part does on Awake, after another part has flashed.
            second.Initialize(BaseColor, Emission);
            second.Flash(Color.yellow);
            Assert.True(second.enabled);
            Assert.Equal(Color.yellow, Glow(second));
            // The fade back is expected to be linear: 0.1 seconds in, the glow is halfway from
            // yellow to green, and by 0.25 seconds the fade is over and the component is off.
            Engine.Step(0.1f);
            Assert.Equal(Color.Lerp(Color.yellow, Color.green, 0.5f), Glow(second));
            Engine.Step(0.15f);
            Assert.False(second.enabled);
            Assert.Equal(Color.green, Glow(second));
            AssertNoExceptions();
        }

        [Fact]
        public void An_emission_flash_once_fades_from_its_end_colour_and_stops()
        {
            EmissionLerp lerp = Host.Build("Weapon", go =>
            {
                var renderer = go.AddComponent<MeshRenderer>();
                renderer.sharedMaterial = new Material((Shader)null);
                Host.Add<EmissionLerp>(go, ("emissiveMaterials", new[] { renderer }), ("emissiveMaterialsSkinned", new SkinnedMeshRenderer[0]));
            }).GetComponent<EmissionLerp>();
            // With blue as the end colour, FlashOnce is expected to start at blue and fade to
            // clear.
            lerp.SetEndColor(Color.blue);

            lerp.FlashOnce();
            Engine.Step(0.01f);
            Assert.Equal(Color.blue, Glow(lerp));
            // At 0.135 seconds the fade is still running; ten further steps of 0.1 seconds must
            // end it, leaving the emission clear and the component disabled.
            Engine.Step(0.125f);
            Assert.True(lerp.enabled);
            Engine.Run(10, 0.1f);
            Assert.False(lerp.enabled);
            Assert.Equal(Color.clear, Glow(lerp));
            AssertNoExceptions();
        }

        [Fact]
        public void Blood_from_a_hit_splatters_decals_on_the_wall_beside_it_once_per_half_second()
        {
            PlayerRig.Scene();
            EnemyRig.Level();
            GameObject wall = Host.Build("Wall", go =>
            {
                // The wall is on the Wall layer, half a unit to the right of the hit point, which
                // is the side the contact normal points toward.
                go.layer = LayerMask.NameToLayer("Wall");
                go.transform.position = new Vector3(0.5f, 1f, 0f);
                go.AddComponent<BoxCollider>().size = new Vector3(0.2f, 4f, 4f);
            });
            GameObject decal = Host.Prefab("BloodDecal", null);
            BloodData blood = EnemyRig.Blood();
            Host.Set(blood, "bloodEffects", new[] { Host.Prefab("Blood", go => Host.Add<BloodSplatter>(go, ("bloodSplatter", decal))) });
            GameObject enemy = Host.Build("Enemy", go => { go.AddComponent<Rigidbody>(); go.AddComponent<BoxCollider>(); });
            GameObject sword = Host.Build("Sword", go => { go.transform.position = new Vector3(-1f, 1f, 0f); go.AddComponent<Rigidbody>(); go.AddComponent<BoxCollider>(); });
            var spawnBlood = new SpawnBlood(blood);
            var contact = new ContactPoint(new Vector3(0f, 1f, 0f), Vector3.right, enemy.GetComponent<Collider>(), sword.GetComponent<Collider>());
            // The clock is advanced one second before the hits; the two hits that follow land at
            // the same instant, and only one BloodSplatter may appear.
            Engine.Step(1f);

            spawnBlood.SpawnForHit(contact);
            spawnBlood.SpawnForHit(contact);
            // Passing true makes FindObjectsOfType count inactive objects too, so the second hit
            // must not have created even a hidden splatter.
            Assert.Single(Object.FindObjectsOfType<BloodSplatter>(true));
            Engine.Run(30);
            EasyDecal[] splats = Object.FindObjectsOfType<EasyDecal>();
            // Thirty frames let the splatter place its decals; one or two are accepted, and each
            // one must be projected onto the wall.
            Assert.InRange(splats.Length, 1, 2);
            Assert.All(splats, s => Assert.Same(wall, s.Receiver));

            // Three seconds and one more frame later the splatter must be gone, inactive copies
            // included.
            Engine.Step(3f);
            Engine.Step();
            Assert.Empty(Object.FindObjectsOfType<BloodSplatter>(true));
            AssertNoExceptions();
        }

        [Fact]
        public void Darkness_keeps_fog_on_in_the_dungeon_and_off_when_disabled()
        {
            GameObject darkness = Host.Build("Darkness", go => go.AddComponent<DarknessController>());
            // Fog must be on one step after the controller appears, and off as soon as its object
            // is deactivated, with no step in between.
            Engine.Step();
            Assert.True(RenderSettings.fog);
            darkness.SetActive(false);
            Assert.False(RenderSettings.fog);
            AssertNoExceptions();
        }

        [Theory]
        [InlineData(ResourceType.Health, "Red")]
        [InlineData(ResourceType.Mana, "Blue")]
        [InlineData(ResourceType.Essence, "Yellow")]
        public void A_resource_pickup_plays_its_colour_on_screen(ResourceType type, string effect)
        {
            // Each effect child carries a UIParticle named after its colour, and that name is what
            // the final assertion compares.
            UIParticle Fx(GameObject parent, string name) => Host.Child(parent, name, typeof(UIParticle)).GetComponent<UIParticle>();
            Host.Build("ScreenFX", go => Host.Add<ScreenFXPlayer>(go,
                ("redEssenceEffect", Fx(go, "Red")), ("blueEssenceEffect", Fx(go, "Blue")), ("yellowEssenceEffect", Fx(go, "Yellow"))));

            // PlayEssenceFX is static, so it reaches the ScreenFXPlayer built above without being
            // given a reference to it.
            ScreenFXPlayer.PlayEssenceFX(type);

            // Exactly one particle may have played, and it must be the one the InlineData names
            // for this resource type.
            Assert.Equal(new[] { effect }, Object.FindObjectsOfType<UIParticle>().Where(p => p.PlayCount > 0).Select(p => p.name));
            AssertNoExceptions();
        }
    }
}
