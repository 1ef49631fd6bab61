/*
 * Tests the options panel, QualityManager, against the engine quality settings, the
 * post-processing profile, the audio mixer and PlayerPrefs that it drives. StartGame registers a
 * MainMenu scene whose builder calls BuildOptions and captures the camera effect and the scanline
 * overlay. It then boots the first scene and steps until the menu content is active. Options are
 * changed as the UI would change them, by invoking a switch's button, setting slider values and
 * calling the panel's handlers, and are then read back from the settings, the mixer and
 * PlayerPrefs. The last test builds mixer volume faders and a fade event on their own, without a
 * scene.
 */
using System;
using Colorful;
using Michsky.UI.Dark;
using SceneLogic;
using UI;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;
using Xunit;

namespace Tests.Menus
{
    public class OptionsTests : GameTest
    {
        /// <summary>
        /// One profile is reused across starts; StartGame clears it and adds Grain and the outline
        /// effect again, so every start sees the same two settings.
        /// </summary>
        private readonly PostProcessProfile profile = ScriptableObject.CreateInstance<PostProcessProfile>();
        private AudioMixer mixer;
        private QualityManager options;
        private ComicBook comicBook;
        private GameObject scanlines;

        /// <summary>
        /// Builds a switch child with the Animator and Button it needs. The tag becomes its
        /// switchTag, which the preset test reads back as a PlayerPrefs key, and the on and off
        /// listeners call the panel's setter with 1 or 0.
        /// </summary>
        private static SwitchManager Switch(GameObject parent, string tag, UnityAction on, UnityAction off)
        {
            GameObject go = Host.Child(parent, tag, typeof(Animator), typeof(Button));
            SwitchManager manager = Host.Add<SwitchManager>(go, ("switchTag", tag));
            manager.OnEvents.AddListener(on);
            manager.OffEvents.AddListener(off);
            return manager;
        }

        /// <summary>
        /// Wires the slider's value change to the given setter and gives the SliderManager its tag
        /// and default. The default is 1 for the volume sliders and 0.5 for the visual ones.
        /// </summary>
        private static SliderManager Slider(GameObject parent, string tag, UnityAction<float> onChanged, float defaultValue = 1f)
        {
            GameObject go = Host.Child(parent, tag, typeof(Slider));
            go.GetComponent<Slider>().onValueChanged.AddListener(onChanged);
            return Host.Add<SliderManager>(go, ("sliderTag", tag), ("defaultValue", defaultValue));
        }

        /// <summary>The main menu scene holding the options; played until the menu is up.</summary>
        private void StartGame()
        {
            // A new mixer on every start, so any volume read afterwards comes from this run only.
            mixer = new AudioMixer();
            profile.settings.Clear();
            profile.AddSettings<Grain>();
            profile.AddSettings<PostProcessOutline>();
            Engine.RegisterScene("MainMenu", scene =>
            {
                Transform root = Host.Build("MainMenuRoot", null).transform;
                options = BuildOptions(root, profile, mixer);
                comicBook = root.GetComponentInChildren<ComicBook>();
                scanlines = root.GetComponentInChildren<Scanlines>().gameObject;
                GameObject content = Host.Prefab("MainMenuContent", null);
                // The load wrapper is handed the scene root and the menu content; ContentActive
                // turns true once the content is up.
                Host.Build("MainMenuLoadWrapper", go => Host.Add<MainMenuLoadWrapper>(go, ("sceneRoot", root), ("sceneContent", content)));
            });
            Boot.FirstScene();
            // The result of StepUntil is asserted, so a menu that never loads fails the test.
            Assert.True(Host.StepUntil(() => MainMenuLoadWrapper.ContentActive));
            // Three more frames let the options apply their stored or default values before the
            // checks.
            Engine.Run(3);
        }

        /// <summary>The options panel, the camera's effects and the scanline overlay, wired as the scene does.</summary>
        public static QualityManager BuildOptions(Transform root, PostProcessProfile profile, AudioMixer mixer)
        {
            // The camera carries the ComicBook effect whose Amount the blend checks read, and a
            // GrainyBlur.
            Host.Build("Camera", go => { go.AddComponent<ComicBook>(); go.AddComponent<GrainyBlur>(); }, root);
            // The overlay's canvas is its first child, and that child's active state is what the
            // tests read as scanlines being shown.
            Host.Build("Scanlines", go => Host.Add<Scanlines>(go, ("scanlinesCanvas", Host.Child(go, "Canvas", typeof(Canvas)).GetComponent<Canvas>())), root);
            return Host.Build("Options", go =>
            {
                QualityManager q = go.AddComponent<QualityManager>();
                Host.Set(q, "postProcess", profile);
                q.mixer = mixer;
                q.clickEvent = new QualityManager.DynamicRes();
                q.resolutionSelector = Host.Child(go, "Resolution").AddComponent<CustomDropdown>();
                q.ShadowsSwitch = Switch(go, "ShadowsSwitch", () => q.ShadowsSet(1), () => q.ShadowsSet(0));
                q.ScanlinesSwitch = Switch(go, "ScanlinesSwitch", () => q.ScanlinesSet(1), () => q.ScanlinesSet(0));
                // Scanlines start off, so the preset test can see the preset turn them on.
                q.ScanlinesSwitch.isOn = false;
                q.OutlinesSwitch = Switch(go, "OutlinesSwitch", () => q.OutlinesSet(1), () => q.OutlinesSet(0));
                q.GradientsSwitch = Switch(go, "GradientsSwitch", () => q.GradientsSet(1), () => q.GradientsSet(0));
                q.BlurSlider = Slider(go, "BlurSlider", q.SetBlurAmount, 0.5f);
                q.BlendSlider = Slider(go, "BlendSlider", q.SetBlendAmount, 0.5f);
                q.GrainSlider = Slider(go, "GrainSlider", q.SetGrain, 0.5f);
                q.ContrastSlider = Slider(go, "ContrastSlider", q.SetContrastAmount, 0.5f);
                q.SaturationSlider = Slider(go, "SaturationSlider", q.SetSaturationAmount, 0.5f);
                q.BrightnessSlider = Slider(go, "BrightnessSlider", q.SetBrightnessAmount, 0.5f);
                q.masterSlider = Slider(go, "MasterVolume", q.VolumeSetMaster);
                q.musicSlider = Slider(go, "MusicVolume", q.VolumeSetMusic);
                q.sfxSlider = Slider(go, "SfxVolume", q.VolumeSetSFX);
                q.ambienceSlider = Slider(go, "AmbienceVolume", q.VolumeSetAmbience);
                q.comboPingSlider = Slider(go, "ComboPingVolume", q.VolumeSetComboPing);
                // The retro preset turns shadows off and scanlines on, with full blend and zero
                // grain, which is what the preset test checks after SetRetroPreset.
                q.RetroPreset = Preset(shadows: false, scanlines: true, blend: 1f, grain: 0f);
            }, root).GetComponent<QualityManager>();
        }

        /// <summary>
        /// The preset asset is created in code, so its private fields are set by name.
        /// </summary>
        private static VisualPresetData Preset(bool shadows, bool scanlines, float blend, float grain)
        {
            var preset = ScriptableObject.CreateInstance<VisualPresetData>();
            Host.Set(preset, "shadows", shadows);
            Host.Set(preset, "scanlines", scanlines);
            Host.Set(preset, "blend", blend);
            Host.Set(preset, "grain", grain);
            return preset;
        }

        /// <summary>
        /// Returns the mixer's current value for the named exposed parameter.
        /// </summary>
        private float Mixer(string name)
        {
            mixer.GetFloat(name, out float value);
            return value;
        }

        [Fact]
        public void OptionsApplyDefaultsStoreChangesAndTheNextStartReadsThemBack()
        {
            StartGame();
            Assert.Equal(ShadowQuality.All, QualitySettings.shadows);
            Assert.Equal(0, QualitySettings.vSyncCount);
            Assert.Equal(300, Application.targetFrameRate);
            // Defaults on a fresh start: comic-book amount 0.75, grain 0.25, outlines active, a
            // full-screen window and master volume at 0 on the mixer.
            Assert.Equal(0.75f, comicBook.Amount, 3);
            Assert.Equal(0.25f, profile.GetSetting<Grain>().intensity.value, 3);
            Assert.True(profile.GetSetting<PostProcessOutline>().active);
            Assert.Equal(FullScreenMode.FullScreenWindow, Screen.fullScreenMode);
            Assert.Equal(0f, Mixer("MasterVolume"), 3);
            Assert.Equal(3, options.resolutionSelector.dropdownItems.Count);

            // Invoking the button toggles shadows from their on default to off.
            options.ShadowsSwitch.GetComponent<Button>().onClick.Invoke();
            // A master slider value of 0.1 is expected to set the mixer to -40.
            options.masterSlider.SetValue(0.1f);
            // Dropdown entry 0 is expected to give a screen width of 1280.
            options.resolutionSelector.ChangeDropdownInfo(0);
            options.WindowWindowed();
            // Ten frames of 0.02 seconds let the changes take effect before the checks.
            Engine.Run(10, 0.02f);

            Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
            Assert.Equal(-40f, Mixer("MasterVolume"), 3);
            Assert.Equal(1280, Screen.width);
            Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);

            PlayerPrefs.Save();
            // After a restart on the same data folder, the second StartGame must restore every
            // changed value from PlayerPrefs.
            Host.Begin(DataFolder);
            StartGame();
            Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
            Assert.Equal(-40f, Mixer("MasterVolume"), 3);
            Assert.Equal(1280, Screen.width);
            Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
            AssertNoExceptions();
        }

        [Fact]
        public void VisualPresetDrivesTheSwitchesAndSlidersWhichApplyAndStoreEachValue()
        {
            StartGame();
            Assert.False(scanlines.transform.GetChild(0).gameObject.activeSelf);

            options.SetRetroPreset();

            Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
            Assert.True(scanlines.transform.GetChild(0).gameObject.activeSelf);
            Assert.Equal(1f, comicBook.Amount, 3);
            // A grain of 0 makes the Grain setting inactive, not merely zero in intensity.
            Assert.False(profile.GetSetting<Grain>().active);
            // The switch state is stored as a string under its tag, while the preset values use
            // plain keys: an int for scanlines and a float for blend.
            Assert.Equal("false", PlayerPrefs.GetString("ShadowsSwitch"));
            Assert.Equal(1, PlayerPrefs.GetInt("scanlines"));
            Assert.Equal(1f, PlayerPrefs.GetFloat("blend"));
            AssertNoExceptions();
        }

        [Fact]
        public void OptionSettingsAreKeptAsJsonInPlayerPrefs()
        {
            OptionSettings.Scanlines = true;

            Assert.True(OptionSettings.Scanlines);
            // OptionSettings is kept as one JSON string under a single PlayerPrefs key, which here
            // holds only the field that was set.
            Assert.Equal("{\"scanlines\":true}", PlayerPrefs.GetString("OptionSettings"));
        }

        /// <summary>
        /// With a 1-second fade, 26 frames of 0.02 seconds (0.52 s) land near halfway at -20,
        /// within 1.5, and the value reaches -40 after 56 frames. With a zero duration the value is
        /// already at -40 at the halfway check.
        /// </summary>
        [Theory]
        [InlineData(1f, -20f, -40f)]
        [InlineData(0f, -40f, -40f)]
        public void FadeMixerVolumeEventFadesOnlyItsParameterOverTheDuration(float duration, float halfway, float end)
        {
            mixer = new AudioMixer();
            // EventBehaviour's EventType enum is not public, so the value for its private field is
            // built by reflection.
            Type eventType = typeof(EventBehaviour).GetNestedType("EventType", System.Reflection.BindingFlags.NonPublic);
            foreach (VolumeParamType param in new[] { VolumeParamType.MusicVolume, VolumeParamType.AmbienceVolume })
            {
                // Each parameter gets its own fader on the shared mixer with a linear curve, so
                // the test can show that the music fade leaves ambience at 0.
                Host.Build(param + "Fader", go => Host.Add<MixerVolumeFader>(go, ("volumeParam", param), ("audioMixer", mixer), ("fadeCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f))));
            }
            // A fade volume of 0.1 ends at -40, the same value a master slider at 0.1 produces.
            Host.Build("FadeMusic", go => Host.Add<FadeMixerVolumeEvent>(go,
                ("eventType", Enum.ToObject(eventType, 2)), ("fadeVolume", 0.1f), ("fadeDuration", duration), ("volumeParam", VolumeParamType.MusicVolume)));

            Engine.Run(26, 0.02f);
            Assert.InRange(Mixer("MusicVolume"), halfway - 1.5f, halfway + 1.5f);
            Engine.Run(30, 0.02f);
            Assert.Equal(end, Mixer("MusicVolume"), 3);
            Assert.Equal(0f, Mixer("AmbienceVolume"));
            AssertNoExceptions();
        }
    }
}
