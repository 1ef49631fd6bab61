using TMPro;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Tests.Menus
{
    /// <summary>
    /// The menu objects as the main menu and game UI scenes hold them.
    /// </summary>
    public static class MenuRig
    {
        /// <summary>
        /// Host.Child is given the component type, so the GetComponent that follows finds the
        /// component on the new child.
        /// </summary>
        public static TextMeshProUGUI Text(GameObject parent, string name) =>
            Host.Child(parent, name, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();

        public static Image Image(GameObject parent, string name) =>
            Host.Child(parent, name, typeof(Image)).GetComponent<Image>();

        public static GameObject Empty(GameObject parent, string name) => Host.Child(parent, name);

        /// <summary>A button with a MortalSelectable, as the menus' selectables are.</summary>
        public static MortalSelectable Button(GameObject parent, string name) =>
            Host.Child(parent, name, typeof(Button), typeof(MortalSelectable)).GetComponent<MortalSelectable>();

        /// <summary>The EventSystem and the SelectableController, each named group holding one button.</summary>
        public static SelectableController Selectables(params string[] groupsWithAButton)
        {
            // The EventSystem is built before the controller, so it exists by the time the
            // controller's object is built.
            Host.Build("EventSystem", go => go.AddComponent<EventSystem>());
            return Host.Build("SelectableController", go =>
            {
                var controller = go.AddComponent<SelectableController>();
                foreach (string group in groupsWithAButton)
                {
                    // Host.Get reads the controller's field named after the group. That group is
                    // handed a one-element array with a button named after the group, built as a
                    // child of the controller's object.
                    Host.Get<SelectableGroup>(controller, group).OverrideSelectables(new[] { Button(go, group) });
                }
            }).GetComponent<SelectableController>();
        }

        /// <summary>A stat row: title, value, level and icon.</summary>
        public static StatTab StatTab(GameObject parent, string name)
        {
            GameObject row = Host.Child(parent, name);
            StatTab tab = row.AddComponent<StatTab>();
            tab.TitleText = Text(row, "Title");
            tab.ValueText = Text(row, "Value");
            tab.LevelText = Text(row, "Level");
            // The level's parent is the level text's own transform, so no extra object is made for
            // it.
            tab.LevelParent = tab.LevelText.transform;
            // Every image is a separate named child of the row, so each field gets its own Image.
            tab.TitleIcon = Image(row, "Icon");
            tab.IconBorder = Image(row, "Border");
            tab.EquipHighlight = Image(row, "Equipped");
            tab.SelectHighlight = Image(row, "Select");
            return tab;
        }

        /// <summary>
        /// Only the name is set on this sprite; nothing else is given to it.
        /// </summary>
        public static Sprite Sprite(string name) => new Sprite { name = name };
    }
}
