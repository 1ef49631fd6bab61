/*
 * Applies and saves display, graphics, post-processing and audio options through PlayerPrefs,
 * Screen, QualitySettings, an AudioMixer and scene effect components. Start runs Init only when
 * SceneLogic.SceneLoadWrapper<SceneLogic.MainMenuLoadWrapper>.ContentActive is true. Init rebuilds
 * the resolution dropdown, pushes the saved volumes to the mixer, then replays each saved graphics
 * value, or its default, through the public setters. Each setter applies its value and writes it
 * back under the same key. Presets work through the UI switches and sliders instead of the
 * setters.
 */
using UI;
using UnityEngine;
using System;
using Colorful;
using System.Collections;
using UnityEngine.Audio;
using UnityEngine.Rendering.PostProcessing;
using PlayerLogic;

namespace Michsky.UI.Dark
{
    public class QualityManager : MonoBehaviour
    {
        [SerializeField] private UnityEngine.Rendering.PostProcessing.PostProcessProfile postProcess;
        
        [HeaderAttribute("VISUALS")]
        public SwitchManager ShadowsSwitch;
        public SwitchManager ScanlinesSwitch;
        public SwitchManager OutlinesSwitch;
        public SwitchManager GradientsSwitch;
        public SliderManager BlurSlider;
        public SliderManager BlendSlider;
        public SliderManager GrainSlider;
        public SliderManager ContrastSlider;
        public SliderManager SaturationSlider;
        public SliderManager BrightnessSlider;
        /// <summary>
        /// Starts as an empty delegate, so SetResolution can raise it with no subscribers and no
        /// null check. It fires only after a resolution is actually applied.
        /// </summary>
        public static event Action ResolutionChanged = delegate {};
        public VisualPresetData DefaultPreset;
        public VisualPresetData ClassicPreset;
        public VisualPresetData StreamerPreset;
        public VisualPresetData PerformancePreset;
        public VisualPresetData RetroPreset;

        [HeaderAttribute("AUDIO")]
        public AudioMixer mixer;
        public SliderManager masterSlider;
        public SliderManager musicSlider;
        public SliderManager sfxSlider;
        public SliderManager ambienceSlider;
        public SliderManager comboPingSlider;

        [HeaderAttribute("RESOLUTION")]
        public CustomDropdown resolutionSelector;
        public DynamicRes clickEvent;
        [HeaderAttribute("SETTINGS")]
        Resolution[] resolutions;
        
        private Colorful.ComicBook comicBook;
        /// <summary>
        /// Found on first use and then cached. Unity's null check treats a destroyed component as
        /// null, so the search runs again after that, and it repeats on every access while the
        /// scene has no ComicBook.
        /// </summary>
        private ComicBook ComicBookInstance => comicBook == null ? comicBook = FindObjectOfType<Colorful.ComicBook>() : comicBook;
        public UnityEngine.Rendering.PostProcessing.Grain Grain
        {
            get
            {
                if (GameSession.Exists)
                {
                    return GameSession.PostProcessVolume.profile.GetSetting<UnityEngine.Rendering.PostProcessing.Grain>();
                }

                return postProcess.GetSetting<UnityEngine.Rendering.PostProcessing.Grain>();
            }
        }
        private GrainyBlur grainyBlur;
        private GrainyBlur GrainyBlurInstance => grainyBlur == null ? grainyBlur = FindObjectOfType<Colorful.GrainyBlur>() : grainyBlur;


        void Start()
        {
            // If this is false, Start does nothing, and the dropdown, volumes and graphics stay
            // unset until Init is called.
            if (SceneLogic.SceneLoadWrapper<SceneLogic.MainMenuLoadWrapper>.ContentActive)
            {
                Init();
            }
        }
        
        [Serializable] public class DynamicRes : UnityEngine.Events.UnityEvent<int> { }
        public void Init()
        {
            // Emptying the list keeps item i aligned with resolutions[i]. The loop reads
            // dropdownItems[i] right after CreateNewOption, so it relies on options being appended
            // in order to this empty list.
            resolutionSelector.dropdownItems.RemoveRange(0, resolutionSelector.dropdownItems.Count);
            resolutions = Screen.resolutions;

            for (int i = 0; i < resolutions.Length; i++)
            {
                string resItem = resolutions[i].ToString();

                // Only width and height are compared, so among modes of the current size the last
                // one wins. With 1920x1080 at 60 Hz as index 5 and at 144 Hz as index 6, index 6
                // is selected.
                if (resolutions[i].width == Screen.currentResolution.width)
                {
                    if (resolutions[i].height == Screen.currentResolution.height)
                    {
                        resolutionSelector.selectedItemIndex = i;
                        resolutionSelector.index = i;
                    }
                }

                resolutionSelector.CreateNewOption(resItem);
                CustomDropdown.Item item = resolutionSelector.dropdownItems[i];
                // A fresh event drops any listeners the item already had, so picking an item calls
                // only UpdateResolution.
                item.OnItemSelection = new UnityEngine.Events.UnityEvent();
                item.OnItemSelection.AddListener(UpdateResolution);
                resolutionSelector.SetupDropdown();
            }

            UpdateVolume();
            InitGraphicsSettings();
        }

        void InitGraphicsSettings()
        {
            // With no saved index, the current resolution stays. A saved index outside the array,
            // for example when the monitor lists fewer modes, is ignored by SetResolution.
            if (PlayerPrefs.HasKey("resolution"))
            {
                SetResolution(PlayerPrefs.GetInt("resolution"));
            }
                
            // Defaults when a key is missing: vsync off, scanlines off, a 300 FPS cap, shadows,
            // outlines and gradients on, full-size textures, FPS counter off, every slider at 0.5
            // and a field of view of 90.
            VsyncSet(PlayerPrefs.HasKey("vsync") ? PlayerPrefs.GetInt("vsync") : 0);
            ScanlinesSet(PlayerPrefs.HasKey("scanlines") ? PlayerPrefs.GetInt("scanlines") : 0);
            MaxFPSSet(PlayerPrefs.HasKey("maxfps") ? PlayerPrefs.GetInt("maxfps") : 300);
            ShadowsSet(PlayerPrefs.HasKey("shadows") ? PlayerPrefs.GetInt("shadows") : 1);
            OutlinesSet(PlayerPrefs.HasKey("outlines") ? PlayerPrefs.GetInt("outlines") : 1);
            GradientsSet(PlayerPrefs.HasKey("gradients") ? PlayerPrefs.GetInt("gradients") : 1);
            TextureSet(PlayerPrefs.HasKey("texture") ? PlayerPrefs.GetInt("texture") : 0);
            ShowFps(PlayerPrefs.HasKey("showfps") ? PlayerPrefs.GetInt("showfps") : 0);
            SetGrain(PlayerPrefs.HasKey("grain") ? PlayerPrefs.GetFloat("grain") : 0.5f);
            SetBlendAmount(PlayerPrefs.HasKey("blend") ? PlayerPrefs.GetFloat("blend") : 0.5f);
            SetSaturationAmount(PlayerPrefs.HasKey("saturation") ? PlayerPrefs.GetFloat("saturation") : 0.5f);
            SetBrightnessAmount(PlayerPrefs.HasKey("brightness") ? PlayerPrefs.GetFloat("brightness") : 0.5f);
            SetBlurAmount(PlayerPrefs.HasKey("blur") ? PlayerPrefs.GetFloat("blur") : 0.5f);
            SetContrastAmount(PlayerPrefs.HasKey("contrast") ? PlayerPrefs.GetFloat("contrast") : 0.5f);
            FoVSet(GetFovValue());

            // A saved ExclusiveFullScreen leaves the current mode as it is. A number outside the
            // four handled values throws ArgumentOutOfRangeException out of Init. With no key the
            // game goes to FullScreenWindow, which saves the key.
            if (PlayerPrefs.HasKey("fullscreenmode"))
            {
                switch ((FullScreenMode)PlayerPrefs.GetInt("fullscreenmode"))
                {
                    case FullScreenMode.ExclusiveFullScreen:
                        break;
                    case FullScreenMode.FullScreenWindow:
                        WindowFullscreen();
                        break;
                    case FullScreenMode.MaximizedWindow:
                        WindowBorderless();
                        break;
                    case FullScreenMode.Windowed:
                        WindowWindowed();
                        break;
                    default:
                        throw new System.ArgumentOutOfRangeException();
                }
            }
            else
            {
                WindowFullscreen();
            }
        }

        public static float GetFovValue()
        {
            return !PlayerPrefs.HasKey("fov") ? 90f : PlayerPrefs.GetFloat("fov");
        }

        /// <summary>
        /// Sets four mixer parameters to the -80 dB floor that GetVolumeScale also uses, and leaves
        /// ComboPingMasterVolume unchanged. Nothing is saved, so UpdateVolume can restore the
        /// levels.
        /// </summary>
        public void MuteAll()
        {
            mixer.SetFloat("MasterVolume", -80);
            mixer.SetFloat("MusicMasterVolume", -80);
            mixer.SetFloat("SfxMasterVolume", -80);
            mixer.SetFloat("AmbienceMasterVolume", -80);
        }
        float GetVolumeScale(float val)
        {
            // Maps a linear 0..1 slider value to decibels: 1 gives 0 dB, 0.5 about -12 dB, 0.1
            // gives -40 dB. Results are floored at -80 dB, so a value of 0 gives -80 dB.
            return Mathf.Max(Mathf.Log10(val) * 40, -80f);
        }
        /// <summary>
        /// Each slider's sliderTag is the PlayerPrefs key for its level. GetFloat gives 0 for a
        /// missing key, and Log10(0) is negative infinity, so a slider that was never saved starts
        /// at -80 dB.
        /// </summary>
        public void UpdateVolume()
        {
            mixer.SetFloat("MasterVolume", GetVolumeScale(PlayerPrefs.GetFloat(masterSlider.sliderTag)));
            mixer.SetFloat("MusicMasterVolume", GetVolumeScale(PlayerPrefs.GetFloat(musicSlider.sliderTag)));
            mixer.SetFloat("SfxMasterVolume", GetVolumeScale(PlayerPrefs.GetFloat(sfxSlider.sliderTag)));
            mixer.SetFloat("AmbienceMasterVolume", GetVolumeScale(PlayerPrefs.GetFloat(ambienceSlider.sliderTag)));
            mixer.SetFloat("ComboPingMasterVolume", GetVolumeScale(PlayerPrefs.GetFloat(comboPingSlider.sliderTag)));
        }

        /// <summary>
        /// The index goes to clickEvent right away and again in FixResolution, which applies it to
        /// the screen after a 0.1 s realtime wait. The wait still ends while Time.timeScale is 0.
        /// </summary>
        public void UpdateResolution()
        {
            clickEvent.Invoke(resolutionSelector.index);
            resolutionSelector.UpdateValues();

            StartCoroutine(FixResolution());
        }

        IEnumerator FixResolution()
        {
            yield return new WaitForSecondsRealtime(0.1f);

            clickEvent.Invoke(resolutionSelector.index);
            SetResolution(resolutionSelector.index);
        }

        public void SetResolution(int resolutionIndex)
        {
            // A negative index, or one at or past the array length, returns without applying,
            // saving or raising ResolutionChanged.
            if (resolutionIndex < 0 || resolutionIndex >= resolutions.Length)
            {
                return;
            }
            
            Screen.SetResolution(resolutions[resolutionIndex].width, resolutions[resolutionIndex].height, Screen.fullScreenMode
                , resolutions[resolutionIndex].refreshRate);
            PlayerPrefs.SetInt("resolution", resolutionIndex);

            ResolutionChanged();
        }

        public void VsyncSet(int index)
        {
            // Unity treats 0 as vsync off, and 1 or 2 as waiting for every or every second
            // vertical blank. While the value is above 0, desktop builds ignore the
            // targetFrameRate set in MaxFPSSet.
            QualitySettings.vSyncCount = index;
            PlayerPrefs.SetInt("vsync", index);
        }

        public void ScanlinesSet(int index)
        {
            Scanlines.EnableScanlines(index != 0);
            PlayerPrefs.SetInt("scanlines", index);
        }

        public void ShowFps(int show)
        {
            PlayerPrefs.SetInt("showfps", show);
        }

        public void MaxFPSSet(float fps)
        {
            // The float is truncated toward zero, so 59.9 becomes a cap of 59, and that truncated
            // number is what is saved.
            Application.targetFrameRate = (int)fps;
            PlayerPrefs.SetInt("maxfps", (int)fps);
        }

        public void ShadowsSet(int index)
        {
            // 0 turns shadows off and 1 enables all shadows. Any other index keeps the current
            // quality but is still saved.
            var value = index switch
            {
                0 => ShadowQuality.Disable,
                1 => ShadowQuality.All,
                _ => QualitySettings.shadows
            };

            QualitySettings.shadows = value;
            PlayerPrefs.SetInt("shadows", index);
        }

        public void TextureSet(int index)
        {
            QualitySettings.masterTextureLimit = index;
            PlayerPrefs.SetInt("texture", index);
        }

        public void OutlinesSet(int index)
        {
            // The outline setting comes from the same profile choice as Grain. Index 0 hides it, 1
            // shows it, and any other value keeps its state but is still saved.
            var outline = GameSession.Exists ?
                GameSession.PostProcessVolume.profile.GetSetting<PostProcessOutline>() :
                postProcess.GetSetting<PostProcessOutline>();
            
            outline.active = index switch
            {
                0 => false,
                1 => true,
                _ => outline.active
            };

            PlayerPrefs.SetInt("outlines", index);
        }

        public void GradientsSet(int index)
        {
            // 0 zeroes all six thresholds. 1 sets blood, background and enemy to 4 and player,
            // accent and special to 2. Any other index changes nothing but is still saved.
            switch (index)
            {
                case 0:
                    ComicBookInstance.BloodThreshold = 0f;
                    ComicBookInstance.AccentThreshold = 0f;
                    ComicBookInstance.BackgroundThreshold = 0f;
                    ComicBookInstance.EnemyThreshold = 0f;
                    ComicBookInstance.PlayerThreshold = 0f;
                    ComicBookInstance.SpecialThreshold = 0f;
                    break;
                case 1:
                    ComicBookInstance.BloodThreshold = 4f;
                    ComicBookInstance.BackgroundThreshold = 4f;
                    ComicBookInstance.EnemyThreshold = 4f;
                    ComicBookInstance.PlayerThreshold = 2f;
                    ComicBookInstance.AccentThreshold = 2f;
                    ComicBookInstance.SpecialThreshold = 2f;
                    break;
            }
            PlayerPrefs.SetInt("gradients", index);
        }

        public void FoVSet(float value)
        {
            PlayerPrefs.SetFloat("fov", value);
            Player.SetCamFoV(value);
        }

        /// <summary>
        /// These setters only move the mixer and save nothing. UpdateVolume later reads the levels
        /// back from the sliders' own PlayerPrefs keys.
        /// </summary>
        public void VolumeSetMaster(float volume)
        {
            mixer.SetFloat("MasterVolume", GetVolumeScale(volume));
        }

        public void VolumeSetMusic(float volume)
        {
            mixer.SetFloat("MusicMasterVolume", GetVolumeScale(volume));
        }
        
        public void VolumeSetSFX(float volume)
        {
            mixer.SetFloat("SfxMasterVolume", GetVolumeScale(volume));
        }

        public void VolumeSetAmbience(float volume)
        {
            mixer.SetFloat("AmbienceMasterVolume", GetVolumeScale(volume));
        }
        
        public void VolumeSetComboPing(float volume)
        {
            mixer.SetFloat("ComboPingMasterVolume", GetVolumeScale(volume));
        }

        public void SetGrain(float grain)
        {
            // Maps the 0..1 slider to an intensity of 0..0.5, so 0.5 gives 0.25. Grain switches
            // off at an intensity of 0.01 or less, which is a slider value up to 0.02. The raw
            // slider value is saved, not the intensity.
            var grainValue = Remap(grain, 0f, 1f, 0f, 0.5f);

            Grain.active = grainValue > 0.01f;
            Grain.intensity.value = grainValue;
            PlayerPrefs.SetFloat("grain", grain);
        }

        public void SetBrightnessAmount(float brightness)
        {
            ComicBookInstance.Brightness = brightness;
            PlayerPrefs.SetFloat("brightness", brightness);
        }
        
        public void SetSaturationAmount(float saturation)
        {
            ComicBookInstance.Saturation = saturation;
            PlayerPrefs.SetFloat("saturation", saturation);
        }
        
        public void SetBlendAmount(float blend)
        {
            // Maps 0..1 to 0.5..1, so a slider at 0 still leaves the effect at half strength, and
            // 0.5 gives 0.75. The raw slider value is saved.
            var blendValue = Remap(blend, 0f, 1f, .5f, 1f);
            ComicBookInstance.Amount = blendValue;
            PlayerPrefs.SetFloat("blend", blend);
        }

        public void SetContrastAmount(float contrast)
        {
            ComicBookInstance.Contrast = contrast;
            PlayerPrefs.SetFloat("contrast", contrast);
        }
        
        public void SetBlurAmount(float blur)
        {
            // The slider value is used as the radius unchanged. The blur component is switched off
            // only at 0 or below.
            GrainyBlurInstance.Radius = blur;
            GrainyBlurInstance.enabled = blur > 0f;
            
            PlayerPrefs.SetFloat("blur", blur);
        }

        /// <summary>
        /// A linear mapping with no clamping, so inputs outside fromMin..fromMax extrapolate. For
        /// example, Remap(0.2, 0, 1, 0.5, 1) gives 0.5 + 0.5 × 0.2 = 0.6. When fromMin equals
        /// fromMax it divides by zero.
        /// </summary>
        public static float Remap(float from, float fromMin, float fromMax, float toMin, float toMax)
        {
            var fromAbs  =  from - fromMin;
            var fromMaxAbs = fromMax - fromMin;      
       
            var normal = fromAbs / fromMaxAbs;
 
            var toMaxAbs = toMax - toMin;
            var toAbs = toMaxAbs * normal;
 
            var to = toAbs + toMin;
       
            return to;
        }
        
        /// <summary>
        /// Each window method saves its FullScreenMode as an int, which InitGraphicsSettings maps
        /// back to the same method. WindowBorderless changes only the mode.
        /// </summary>
        public void WindowFullscreen()
        {
            Screen.fullScreen = true;
            Screen.fullScreenMode = FullScreenMode.FullScreenWindow;
            PlayerPrefs.SetInt("fullscreenmode", (int)FullScreenMode.FullScreenWindow);
        }

        public void WindowBorderless()
        {
            Screen.fullScreenMode = FullScreenMode.MaximizedWindow;
            PlayerPrefs.SetInt("fullscreenmode", (int)FullScreenMode.MaximizedWindow);
        }

        public void WindowWindowed()
        {
            Screen.fullScreen = false;
            Screen.fullScreenMode = FullScreenMode.Windowed;
            PlayerPrefs.SetInt("fullscreenmode", (int)FullScreenMode.Windowed);
        }

        public void SetDefaultPreset()
        {
            SetPresetData(DefaultPreset);
        }
        
        public void SetClassicPreset()
        {
            SetPresetData(ClassicPreset);
        }
        
        public void SetStreamerPreset()
        {
            SetPresetData(StreamerPreset);
        }
        
        public void SetPerformancePreset()
        {
            SetPresetData(PerformancePreset);
        }

        public void SetRetroPreset()
        {
            SetPresetData(RetroPreset);
        }

        /// <summary>
        /// Sets the UI controls instead of calling the setters, so whatever those controls are
        /// wired to runs as it would for a user change. A switch toggles, firing its events, only
        /// when its state differs from the preset.
        /// </summary>
        void SetPresetData(VisualPresetData data)
        {
            ShadowsSwitch.Activate(data.Shadows);
            ScanlinesSwitch.Activate(data.Scanlines);
            OutlinesSwitch.Activate(data.Outlines);
            GradientsSwitch.Activate(data.Gradients);
            BlurSlider.SetValue(data.Blur);
            BlendSlider.SetValue(data.Blend);
            GrainSlider.SetValue(data.Grain);
            ContrastSlider.SetValue(data.Contrast);
            BrightnessSlider.SetValue(data.Brightness);
            SaturationSlider.SetValue(data.Saturation);
        }
    }
}
