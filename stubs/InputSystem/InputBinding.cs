// Stand-in for Unity's Input System: InputBinding (path, override, groups, composite flags, display string) and InputControlPath's readable names for control paths.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine.InputSystem
{
    /// <summary>One binding of an action to a control path, as stored in an action map.</summary>
    public struct InputBinding : IEquatable<InputBinding>
    {
        public const char Separator = ';';

        [Flags]
        public enum DisplayStringOptions
        {
            DontUseShortDisplayNames = 1 << 0,
            DontOmitDevice = 1 << 1,
            DontIncludeInteractions = 1 << 2,
            IgnoreBindingOverrides = 1 << 3,
        }

        public InputBinding(string path, string action = null, string groups = null, string processors = null, string interactions = null, string name = null)
        {
            this.path = path;
            this.action = action;
            this.groups = groups;
            this.processors = processors;
            this.interactions = interactions;
            this.name = name;
            id = Guid.Empty;
            overridePath = null;
            overrideInteractions = null;
            overrideProcessors = null;
            isComposite = false;
            isPartOfComposite = false;
        }

        public string name { get; set; }
        public Guid id { get; set; }
        public string path { get; set; }
        public string overridePath { get; set; }
        public string interactions { get; set; }
        public string overrideInteractions { get; set; }
        public string processors { get; set; }
        public string overrideProcessors { get; set; }
        public string groups { get; set; }
        public string action { get; set; }
        public bool isComposite { get; set; }
        public bool isPartOfComposite { get; set; }

        public string effectivePath => overridePath ?? path;
        public string effectiveInteractions => overrideInteractions ?? interactions;
        public string effectiveProcessors => overrideProcessors ?? processors;
        public bool hasOverrides => overridePath != null || overrideInteractions != null || overrideProcessors != null;

        /// <summary>True when the binding belongs to the given group (a ';'-separated list).</summary>
        internal bool InGroup(string group)
        {
            if (string.IsNullOrEmpty(group))
            {
                return true;
            }
            if (string.IsNullOrEmpty(groups))
            {
                return false;
            }
            foreach (string wanted in group.Split(Separator, StringSplitOptions.RemoveEmptyEntries))
            {
                foreach (string own in groups.Split(Separator, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (string.Equals(wanted.Trim(), own.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>True when this binding, used as a mask, matches the given binding (set fields only).</summary>
        public bool Matches(InputBinding binding)
        {
            if (id != Guid.Empty && id != binding.id)
            {
                return false;
            }
            if (path != null && !string.Equals(path, binding.path, StringComparison.OrdinalIgnoreCase) && !string.Equals(path, binding.effectivePath, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (action != null && !string.Equals(action, binding.action, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (name != null && !string.Equals(name, binding.name, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            if (groups != null && !binding.InGroup(groups))
            {
                return false;
            }
            return true;
        }

        /// <summary>The readable name of the effective path ("Space", "LMB", "A"); empty for a composite.</summary>
        public string ToDisplayString(DisplayStringOptions options = default, InputControl control = null)
        {
            return ToDisplayString(out _, out _, options, control);
        }

        public string ToDisplayString(out string deviceLayoutName, out string controlPath, DisplayStringOptions options = default, InputControl control = null)
        {
            deviceLayoutName = null;
            controlPath = null;
            if (isComposite)
            {
                return string.Empty;
            }
            string bindingPath = (options & DisplayStringOptions.IgnoreBindingOverrides) != 0 ? path : effectivePath;
            if (string.IsNullOrEmpty(bindingPath))
            {
                return string.Empty;
            }
            // This stub never reads DontIncludeInteractions and never shows interactions, whereas
            // Unity puts the binding's interaction names before the control name unless that
            // option is set.
            var readable = InputControlPath.HumanReadableStringOptions.None;
            if ((options & DisplayStringOptions.DontOmitDevice) == 0)
            {
                readable |= InputControlPath.HumanReadableStringOptions.OmitDevice;
            }
            if ((options & DisplayStringOptions.DontUseShortDisplayNames) == 0)
            {
                readable |= InputControlPath.HumanReadableStringOptions.UseShortNames;
            }
            return InputControlPath.ToHumanReadableString(bindingPath, out deviceLayoutName, out controlPath, readable, control);
        }

        public override string ToString()
        {
            string prefix = string.IsNullOrEmpty(action) ? string.Empty : action + ":";
            return prefix + (effectivePath ?? string.Empty);
        }

        public bool Equals(InputBinding other)
        {
            return string.Equals(effectivePath, other.effectivePath, StringComparison.OrdinalIgnoreCase)
                && string.Equals(effectiveInteractions, other.effectiveInteractions, StringComparison.OrdinalIgnoreCase)
                && string.Equals(effectiveProcessors, other.effectiveProcessors, StringComparison.OrdinalIgnoreCase)
                && string.Equals(groups, other.groups, StringComparison.OrdinalIgnoreCase)
                && string.Equals(action, other.action, StringComparison.OrdinalIgnoreCase);
        }

        public override bool Equals(object obj) => obj is InputBinding other && Equals(other);

        public override int GetHashCode() => (effectivePath ?? string.Empty).ToLowerInvariant().GetHashCode();

        public static bool operator ==(InputBinding left, InputBinding right) => left.Equals(right);

        public static bool operator !=(InputBinding left, InputBinding right) => !left.Equals(right);

        /// <summary>A stable id made from a text key (used when the JSON gives none).</summary>
        internal static Guid MakeId(string key)
        {
            byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(key));
            return new Guid(hash);
        }
    }

    /// <summary>Parses control paths such as "&lt;Keyboard&gt;/space" and gives their readable names.</summary>
    public static class InputControlPath
    {
        public const string Wildcard = "*";
        public const string DoubleWildcard = "**";

        [Flags]
        public enum HumanReadableStringOptions
        {
            None = 0,
            OmitDevice = 1 << 1,
            UseShortNames = 1 << 2,
        }

        // Control name -> (display name, short display name or null).
        private static readonly Dictionary<string, (string Long, string Short)> Names = new Dictionary<string, (string, string)>(StringComparer.OrdinalIgnoreCase)
        {
            // Keyboard
            ["space"] = ("Space", null),
            ["enter"] = ("Enter", null),
            ["tab"] = ("Tab", null),
            ["escape"] = ("Escape", "Esc"),
            ["backspace"] = ("Backspace", null),
            ["backquote"] = ("`", null),
            ["quote"] = ("'", null),
            ["semicolon"] = (";", null),
            ["comma"] = (",", null),
            ["period"] = (".", null),
            ["slash"] = ("/", null),
            ["backslash"] = ("\\", null),
            ["leftBracket"] = ("[", null),
            ["rightBracket"] = ("]", null),
            ["minus"] = ("-", null),
            ["equals"] = ("=", null),
            ["leftShift"] = ("Left Shift", "LShift"),
            ["rightShift"] = ("Right Shift", "RShift"),
            ["shift"] = ("Shift", null),
            ["leftCtrl"] = ("Left Control", "LCtrl"),
            ["rightCtrl"] = ("Right Control", "RCtrl"),
            ["ctrl"] = ("Control", "Ctrl"),
            ["leftAlt"] = ("Left Alt", "LAlt"),
            ["rightAlt"] = ("Right Alt", "RAlt"),
            ["alt"] = ("Alt", null),
            ["leftMeta"] = ("Left System", "LSys"),
            ["rightMeta"] = ("Right System", "RSys"),
            ["upArrow"] = ("Up Arrow", null),
            ["downArrow"] = ("Down Arrow", null),
            ["leftArrow"] = ("Left Arrow", null),
            ["rightArrow"] = ("Right Arrow", null),
            ["pageUp"] = ("Page Up", "PgUp"),
            ["pageDown"] = ("Page Down", "PgDn"),
            ["home"] = ("Home", null),
            ["end"] = ("End", null),
            ["insert"] = ("Insert", "Ins"),
            ["delete"] = ("Delete", "Del"),
            ["capsLock"] = ("Caps Lock", null),
            ["numpadEnter"] = ("Numpad Enter", null),
            ["anyKey"] = ("Any Key", null),
            // Mouse and pointer
            ["leftButton"] = ("Left Button", "LMB"),
            ["rightButton"] = ("Right Button", "RMB"),
            ["middleButton"] = ("Middle Button", "MMB"),
            ["forwardButton"] = ("Forward", null),
            ["backButton"] = ("Back", null),
            ["scroll"] = ("Scroll", null),
            ["scroll/up"] = ("Scroll Up", null),
            ["scroll/down"] = ("Scroll Down", null),
            ["scroll/y"] = ("Scroll Up/Down", null),
            ["scroll/x"] = ("Scroll Left/Right", null),
            ["position"] = ("Position", null),
            ["delta"] = ("Delta", null),
            ["press"] = ("Press", null),
            // Gamepad
            ["buttonSouth"] = ("Button South", "A"),
            ["buttonEast"] = ("Button East", "B"),
            ["buttonWest"] = ("Button West", "X"),
            ["buttonNorth"] = ("Button North", "Y"),
            ["leftShoulder"] = ("Left Shoulder", "LB"),
            ["rightShoulder"] = ("Right Shoulder", "RB"),
            ["leftTrigger"] = ("Left Trigger", "LT"),
            ["rightTrigger"] = ("Right Trigger", "RT"),
            ["leftStick"] = ("Left Stick", "LS"),
            ["rightStick"] = ("Right Stick", "RS"),
            ["leftStickPress"] = ("Left Stick Press", "LSB"),
            ["rightStickPress"] = ("Right Stick Press", "RSB"),
            ["start"] = ("Start", null),
            ["select"] = ("Select", null),
            ["dpad"] = ("D-Pad", null),
            ["dpad/up"] = ("D-Pad Up", null),
            ["dpad/down"] = ("D-Pad Down", null),
            ["dpad/left"] = ("D-Pad Left", null),
            ["dpad/right"] = ("D-Pad Right", null),
            ["leftStick/up"] = ("Left Stick Up", null),
            ["leftStick/down"] = ("Left Stick Down", null),
            ["leftStick/left"] = ("Left Stick Left", null),
            ["leftStick/right"] = ("Left Stick Right", null),
            ["rightStick/up"] = ("Right Stick Up", null),
            ["rightStick/down"] = ("Right Stick Down", null),
            ["rightStick/left"] = ("Right Stick Left", null),
            ["rightStick/right"] = ("Right Stick Right", null),
        };

        /// <summary>Splits "&lt;Layout&gt;/a/b" (or "/Layout/a/b") into the device layout and the control part.</summary>
        internal static bool Split(string path, out string deviceLayout, out string controlPath)
        {
            deviceLayout = null;
            controlPath = null;
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            string rest = path.Trim();
            if (rest.StartsWith("<"))
            {
                int close = rest.IndexOf('>');
                if (close < 0)
                {
                    return false;
                }
                deviceLayout = rest.Substring(1, close - 1);
                rest = rest.Substring(close + 1);
            }
            else
            {
                rest = rest.TrimStart('/');
                int slash = rest.IndexOf('/');
                deviceLayout = slash < 0 ? rest : rest.Substring(0, slash);
                rest = slash < 0 ? string.Empty : rest.Substring(slash);
            }
            // Drop a device usage such as "{LeftHand}" after the layout.
            if (rest.StartsWith("{"))
            {
                int close = rest.IndexOf('}');
                rest = close < 0 ? rest : rest.Substring(close + 1);
            }
            controlPath = rest.TrimStart('/');
            return true;
        }

        public static string ToHumanReadableString(string path, out string deviceLayoutName, out string controlPath, HumanReadableStringOptions options = HumanReadableStringOptions.None, InputControl control = null)
        {
            deviceLayoutName = null;
            controlPath = null;
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }
            if (!Split(path, out deviceLayoutName, out controlPath))
            {
                return path;
            }
            // This stub never reads the control argument, whereas Unity takes the display name
            // from that control when one is given.
            string readable = ReadableControlName(controlPath, (options & HumanReadableStringOptions.UseShortNames) != 0);
            if ((options & HumanReadableStringOptions.OmitDevice) == 0 && !string.IsNullOrEmpty(deviceLayoutName) && deviceLayoutName != Wildcard)
            {
                readable += " [" + deviceLayoutName + "]";
            }
            return readable;
        }

        /// <summary>"space" -> "Space", "leftButton" -> "LMB" (short) or "Left Button"; unknown names are capitalised.</summary>
        internal static string ReadableControlName(string controlPath, bool useShortNames)
        {
            if (string.IsNullOrEmpty(controlPath))
            {
                return string.Empty;
            }
            string clean = controlPath.Replace("{", string.Empty).Replace("}", string.Empty);
            if (clean.StartsWith("#(") && clean.EndsWith(")"))
            {
                clean = clean.Substring(2, clean.Length - 3);
            }
            // Names come from the fixed table above, whereas Unity reads display and short display
            // names from the control layouts. A control missing from the table therefore falls
            // through to capitalising its last segment, so "numpad5" gives "Numpad5".
            if (Names.TryGetValue(clean, out var names))
            {
                return useShortNames && names.Short != null ? names.Short : names.Long;
            }
            string last = clean;
            int slash = clean.LastIndexOf('/');
            if (slash >= 0)
            {
                last = clean.Substring(slash + 1);
            }
            if (Names.TryGetValue(last, out names))
            {
                return useShortNames && names.Short != null ? names.Short : names.Long;
            }
            if (last.Length == 0)
            {
                return last;
            }
            // Single keys ("w", "1") and other names are shown with a capital first letter.
            return char.ToUpperInvariant(last[0]) + last.Substring(1);
        }

        /// <summary>
        /// Unity's MatchesPrefix takes an InputControl. This one takes a path string and retries it
        /// with trailing segments dropped one at a time, so "leftStick/x" is tried and then
        /// "leftStick".
        /// </summary>
        internal static bool MatchesPrefix(string expected, string path)
        {
            if (!Split(expected, out string expectedLayout, out string expectedControl) || !Split(path, out string layout, out string control))
            {
                return false;
            }
            if (expectedLayout != Wildcard && !InputSystem.IsLayoutBasedOn(layout, expectedLayout))
            {
                return false;
            }
            if (string.IsNullOrEmpty(expectedControl))
            {
                return true;
            }
            if (Glob(expectedControl, control))
            {
                return true;
            }
            int slash = control.LastIndexOf('/');
            while (slash > 0)
            {
                control = control.Substring(0, slash);
                if (Glob(expectedControl, control))
                {
                    return true;
                }
                slash = control.LastIndexOf('/');
            }
            return false;
        }

        private static bool Glob(string pattern, string text)
        {
            if (pattern == DoubleWildcard)
            {
                return true;
            }
            int star = pattern.IndexOf('*');
            if (star < 0)
            {
                return string.Equals(pattern, text, StringComparison.OrdinalIgnoreCase);
            }
            string head = pattern.Substring(0, star);
            if (!text.StartsWith(head, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            string tail = pattern.Substring(star + 1);
            for (int i = head.Length; i <= text.Length; i++)
            {
                if (Glob(tail, text.Substring(i)))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
