// Stand-in for Unity's Input System: the InputSystem static class (devices, .current, change events, the stand-in's frame rule and reset).
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputActionChange
    {
        ActionEnabled,
        ActionDisabled,
        ActionMapEnabled,
        ActionMapDisabled,
        ActionStarted,
        ActionPerformed,
        ActionCanceled,
        BoundControlsAboutToChange,
        BoundControlsChanged,
    }

    public enum InputDeviceChange
    {
        Added,
        Removed,
        Disconnected,
        Reconnected,
        Enabled,
        Disabled,
        UsageChanged,
        ConfigurationChanged,
        SoftReset,
        HardReset,
    }

    public static class InputSystem
    {
        private static readonly List<InputDevice> s_Devices = new List<InputDevice>();
        private static readonly Dictionary<Type, InputDevice> s_Current = new Dictionary<Type, InputDevice>();
        private static int s_NextDeviceId = 1;

        /// <summary>The enabled actions, which controls pressed by the host route to.</summary>
        internal static readonly List<InputAction> s_EnabledActions = new List<InputAction>();

        private static readonly System.Reflection.MethodInfo s_StepMethod = typeof(Engine).GetMethod(nameof(Engine.Step));

        static InputSystem()
        {
            AddDefaultDevices();
            Engine.ResetHooks += ResetStatics;
        }

        public static event Action<object, InputActionChange> onActionChange;

        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;

        public static TDevice AddDevice<TDevice>(string name = null) where TDevice : InputDevice, new()
        {
            var device = new TDevice();
            int sameLayout = 0;
            foreach (InputDevice existing in s_Devices)
            {
                if (existing.layout == device.layout)
                {
                    sameLayout++;
                }
            }
            device.name = name ?? (sameLayout == 0 ? device.layout : device.layout + sameLayout);
            AddDevice(device);
            return device;
        }

        public static void AddDevice(InputDevice device)
        {
            if (device == null)
            {
                throw new ArgumentNullException(nameof(device));
            }
            if (device.added)
            {
                return;
            }
            if (string.IsNullOrEmpty(device.name))
            {
                device.name = device.layout;
            }
            device.deviceId = s_NextDeviceId++;
            device.added = true;
            s_Devices.Add(device);
            device.MakeCurrent();
            onDeviceChange?.Invoke(device, InputDeviceChange.Added);
        }

        /// <summary>Input is applied at once by the stand-in, so a manual update does nothing.</summary>
        public static void Update()
        {
        }

        /// <summary>Stand-in only: back to a fresh start (keyboard and mouse present, no gamepad, no enabled action, no listeners, no rebind in progress).</summary>
        internal static void ResetStatics()
        {
            foreach (InputAction action in new List<InputAction>(s_EnabledActions))
            {
                action.ForgetState();
            }
            s_EnabledActions.Clear();
            onActionChange = null;
            onDeviceChange = null;
            foreach (InputDevice device in s_Devices)
            {
                device.added = false;
            }
            s_Devices.Clear();
            s_Current.Clear();
            s_NextDeviceId = 1;
            AddDefaultDevices();
            InputActionRebindingExtensions.RebindingOperation.ResetStatics();
        }

        private static void AddDefaultDevices()
        {
            AddDevice<Keyboard>();
            AddDevice<Mouse>();
        }

        internal static TDevice GetCurrent<TDevice>() where TDevice : InputDevice
        {
            return s_Current.TryGetValue(typeof(TDevice), out InputDevice device) ? (TDevice)device : null;
        }

        internal static void SetCurrent(InputDevice device)
        {
            for (Type type = device.GetType(); type != null && typeof(InputDevice).IsAssignableFrom(type); type = type.BaseType)
            {
                s_Current[type] = device;
            }
        }

        /// <summary>
        /// The frame in which input given now counts. Inside a frame (called from game code during
        /// Engine.Step) it is the current frame; between frames (the host) it is the next frame, as
        /// Unity processes input that arrives between frames at the start of the next one.
        /// </summary>
        internal static int EventFrame()
        {
            return Time.frameCount + (FrameInProgress() ? 0 : 1);
        }

        /// <summary>True while Engine.Step is on the call stack (game code running inside a frame).</summary>
        private static bool FrameInProgress()
        {
            foreach (System.Diagnostics.StackFrame frame in new System.Diagnostics.StackTrace(false).GetFrames())
            {
                if (frame.GetMethod() == s_StepMethod)
                {
                    return true;
                }
            }
            return false;
        }

        internal static void NotifyActionChange(object actionOrMap, InputActionChange change)
        {
            onActionChange?.Invoke(actionOrMap, change);
        }

        /// <summary>True when a device layout is the base layout or derives from it ("Mouse" is a "Pointer").</summary>
        internal static bool IsLayoutBasedOn(string layout, string baseLayout)
        {
            if (string.IsNullOrEmpty(layout) || string.IsNullOrEmpty(baseLayout))
            {
                return false;
            }
            if (string.Equals(layout, baseLayout, StringComparison.OrdinalIgnoreCase) || string.Equals(baseLayout, "InputDevice", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            string kind = DeviceKind(layout);
            if (string.Equals(baseLayout, "Pointer", StringComparison.OrdinalIgnoreCase))
            {
                return kind == "Mouse";
            }
            return string.Equals(baseLayout, "Gamepad", StringComparison.OrdinalIgnoreCase) && kind == "Gamepad";
        }

        private static string DeviceKind(string layout)
        {
            if (string.Equals(layout, "Keyboard", StringComparison.OrdinalIgnoreCase))
            {
                return "Keyboard";
            }
            if (string.Equals(layout, "Mouse", StringComparison.OrdinalIgnoreCase))
            {
                return "Mouse";
            }
            if (string.Equals(layout, "Pointer", StringComparison.OrdinalIgnoreCase))
            {
                return "Pointer";
            }
            string lower = layout.ToLowerInvariant();
            if (lower.Contains("gamepad") || lower.Contains("xinput") || lower.Contains("dualshock") || lower.Contains("dualsense") || lower.Contains("controller") || lower.Contains("joystick"))
            {
                return "Gamepad";
            }
            return null;
        }

        /// <summary>The device a layout names; a missing gamepad is added when <paramref name="addMissing"/> is set.</summary>
        internal static InputDevice DeviceForLayout(string layout, bool addMissing)
        {
            switch (DeviceKind(layout ?? string.Empty))
            {
                case "Keyboard":
                    return Keyboard.current ?? (addMissing ? AddDevice<Keyboard>() : null);
                case "Mouse":
                case "Pointer":
                    return Mouse.current ?? (addMissing ? AddDevice<Mouse>() : null);
                case "Gamepad":
                    return Gamepad.current ?? (addMissing ? AddDevice<Gamepad>() : null);
                default:
                    return null;
            }
        }

        /// <summary>The control a binding path names on the current devices; unknown keys and buttons are made on demand.</summary>
        internal static InputControl ResolveControl(string path, bool addMissingDevice)
        {
            if (!InputControlPath.Split(path, out string layout, out string controlPath))
            {
                return null;
            }
            if (layout == InputControlPath.Wildcard)
            {
                foreach (InputDevice candidate in s_Devices)
                {
                    InputControl found = candidate.TryGetChildControl(controlPath);
                    if (found != null)
                    {
                        return found;
                    }
                }
                return null;
            }
            InputDevice device = DeviceForLayout(layout, addMissingDevice);
            return device?.GetOrAddControl(controlPath);
        }
    }
}
