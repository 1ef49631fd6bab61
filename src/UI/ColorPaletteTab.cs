/*
 * Represents one selectable palette entry in a list, showing a selection highlight, an
 * active-color border, a lock overlay and a "new" marker. Choosing an unlocked entry makes its
 * palette the global active one, saves the palette name to PlayerPrefs and raises a static change
 * event. Every tab listens to that event and clears its own border unless it holds the active
 * palette. The palette image and text components listen to the same event to recolor.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class ColorPaletteTab : MonoBehaviour
    {
        /// <summary>
        /// Starts as an empty delegate so it can be raised with no subscribers and no null check.
        /// </summary>
        public static event Action ColorPaletteChangedEvent = delegate { };
        
        public Selectable MySelectable;
        public TextMeshProUGUI ColorNameText;
        public ColorPaletteData ColorPaletteData;
        public GameObject NewColorGameObject;
        public GameObject SelectHighlight;
        public GameObject ActiveColorBorder;
        public GameObject LockParent;
        public Image BloodColorPreview;
        public Image EnemyColorPreview;


        /// <summary>
        /// Replaces the static event with an empty delegate at subsystem registration, dropping
        /// subscribers left over from an earlier run when static state persists between runs.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeMethodLoad()
        {
            ColorPaletteChangedEvent = delegate { };
        }
        
        private void Awake()
        {
            ColorPaletteChangedEvent += DisableActiveColorBorder;
        }
        private void OnEnable()
        {
            SelectHighlight.SetActive(false);
        }
        private void OnDestroy()
        {
            ColorPaletteChangedEvent -= DisableActiveColorBorder;
        }

        private void Start()
        {
            SelectHighlight.SetActive(false);
            // Start only sets the initial border state; later changes arrive through the change
            // event.
            ActiveColorBorder.SetActive(Global.ColorPalette == ColorPaletteData);
        }

        private void DisableActiveColorBorder()
        {
            // Only tabs not holding the newly active palette turn their border off; the chosen tab
            // switched its own border on before raising the event.
            if (Global.ColorPalette != ColorPaletteData)
                ActiveColorBorder.SetActive(false);
        }
        

        public void SetSelectHighlight(bool select)
        {
            SelectHighlight.SetActive(select);
            TooltipUI.SetTooltip(null);
        }

        public void SetActiveColorPalette()
        {
            // Locked palettes can't be activated: nothing changes and no event fires.
            if (!ColorPaletteData.IsUnlocked)
                return;

            ActiveColorBorder.SetActive(true);
            ColorPaletteData.JustUnlocked = false;
            NewColorGameObject.SetActive(false);
            Global.ColorPalette = ColorPaletteData;
            // global:: selects the ColorPaletteData type rather than this class's field of the
            // same name; the saved value is the palette asset's name.
            PlayerPrefs.SetString(global::ColorPaletteData.ActiveColorPaletteKey, Global.ColorPalette.name);
            
            // Raised last so every listener reads the already updated Global.ColorPalette.
            ColorPaletteChangedEvent();
        }
    }
}
