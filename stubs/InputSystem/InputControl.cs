// Stand-in for Unity's Input System: InputControl and the control types (buttons, keys, axes, Vector2, sticks, d-pad) that hold the state the host presses or sets.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    /// <summary>A named control of a device, with children found by path ("dpad/up").</summary>
    public abstract class InputControl
    {
        private readonly Dictionary<string, InputControl> m_Children = new Dictionary<string, InputControl>(StringComparer.OrdinalIgnoreCase);
        private readonly List<InputControl> m_ChildList = new List<InputControl>();

        public string name { get; internal set; }
        public string displayName { get; internal set; }
        public string shortDisplayName { get; internal set; }
        public string layout { get; internal set; }
        public InputDevice device => this as InputDevice ?? parent?.device;
        public InputControl parent { get; internal set; }
        public bool synthetic { get; internal set; }
        public ReadOnlyArray<InputControl> children => new ReadOnlyArray<InputControl>(m_ChildList);

        /// <summary>The full path, e.g. "/Keyboard/space".</summary>
        public string path => parent == null ? "/" + name : parent.path + "/" + name;

        /// <summary>The path below the device, e.g. "dpad/up".</summary>
        internal string relativePath => parent == null ? string.Empty : (parent.parent == null ? name : parent.relativePath + "/" + name);

        /// <summary>The binding form of the path, e.g. "&lt;Keyboard&gt;/space".</summary>
        internal string bindingPath => "<" + (device?.layout ?? layout) + ">/" + relativePath;

        public InputControl TryGetChildControl(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            // Each part matches a child's name or alias only; unlike Unity, which accepts
            // wildcards in this path, this stub understands none.
            string[] parts = path.Trim('/').Split('/');
            InputControl current = this;
            foreach (string part in parts)
            {
                if (!current.m_Children.TryGetValue(part, out InputControl next))
                {
                    return null;
                }
                current = next;
            }
            return current;
        }

        public override string ToString() => $"{layout}:{path}";

        internal TControl AddChild<TControl>(string childName, TControl control, string display = null, string shortDisplay = null, params string[] aliases) where TControl : InputControl
        {
            control.name = childName;
            control.parent = this;
            control.displayName = display ?? InputControlPath.ReadableControlName(childName, false);
            control.shortDisplayName = shortDisplay;
            m_Children[childName] = control;
            m_ChildList.Add(control);
            foreach (string alias in aliases)
            {
                m_Children[alias] = control;
            }
            return control;
        }

        /// <summary>Finds a control by its path below this one, making a button there if none exists (for keys the stand-in doesn't list).</summary>
        internal InputControl GetOrAddControl(string path)
        {
            InputControl found = TryGetChildControl(path);
            if (found != null || string.IsNullOrEmpty(path))
            {
                return found ?? this;
            }
            string[] parts = path.Trim('/').Split('/');
            InputControl current = this;
            for (int i = 0; i < parts.Length; i++)
            {
                if (!current.m_Children.TryGetValue(parts[i], out InputControl next))
                {
                    next = current.AddChild(parts[i], current.device is Keyboard ? new KeyControl() : new ButtonControl());
                }
                current = next;
            }
            return current;
        }
    }

    /// <summary>A control with a value of type TValue.</summary>
    public abstract class InputControl<TValue> : InputControl where TValue : struct
    {
        protected TValue m_Value;

        public TValue value => ReadValue();

        public TValue ReadValue() => m_Value;

        /// <summary>Stand-in only: sets the control's state (no action is triggered).</summary>
        public virtual void SetValue(TValue newValue)
        {
            m_Value = newValue;
            device?.MarkUpdated();
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    /// <summary>A float control.</summary>
    public class AxisControl : InputControl<float>
    {
        public AxisControl()
        {
            layout = "Axis";
        }
    }

    /// <summary>A button: float 1 when down, 0 when up, with the frames of its last press and release.</summary>
    public class ButtonControl : AxisControl
    {
        private int m_PressedFrame = int.MinValue;
        private int m_ReleasedFrame = int.MinValue;

        public ButtonControl()
        {
            layout = "Button";
        }

        /// <summary>
        /// Uses a fixed 0.5 threshold, unlike Unity, whose press point comes from the button's
        /// pressPoint or the default in the input settings.
        /// </summary>
        public bool isPressed => ReadValue() >= 0.5f;

        public override void SetValue(float newValue)
        {
            bool was = isPressed;
            base.SetValue(newValue);
            if (!was && isPressed)
            {
                m_PressedFrame = InputSystem.EventFrame();
            }
            else if (was && !isPressed)
            {
                m_ReleasedFrame = InputSystem.EventFrame();
            }
            if (device is Keyboard keyboard && this != keyboard.anyKey)
            {
                keyboard.UpdateAnyKey();
            }
        }
    }

    /// <summary>A keyboard key.</summary>
    public class KeyControl : ButtonControl
    {
        public KeyControl()
        {
            layout = "Key";
        }
    }

    /// <summary>Keyboard.anyKey: pressed while any key is down.</summary>
    public class AnyKeyControl : ButtonControl
    {
        public AnyKeyControl()
        {
            layout = "AnyKey";
            synthetic = true;
        }
    }

    /// <summary>A two-axis control (mouse position, scroll, sticks).</summary>
    public class Vector2Control : InputControl<Vector2>
    {
        public AxisControl x { get; }
        public AxisControl y { get; }

        public Vector2Control()
        {
            layout = "Vector2";
            x = AddChild("x", new AxisControl(), "X");
            y = AddChild("y", new AxisControl(), "Y");
        }

        public override void SetValue(Vector2 newValue)
        {
            base.SetValue(newValue);
            x.SetValue(newValue.x);
            y.SetValue(newValue.y);
        }
    }

    /// <summary>Mouse scroll and delta.</summary>
    public class DeltaControl : Vector2Control
    {
        public ButtonControl up { get; }
        public ButtonControl down { get; }
        public ButtonControl left { get; }
        public ButtonControl right { get; }

        /// <summary>
        /// Unlike Unity, where these four buttons follow the direction of the delta, this stub's
        /// SetValue only sets x and y, so up, down, left and right change only when set directly.
        /// </summary>
        public DeltaControl()
        {
            layout = "Delta";
            up = AddChild("up", new ButtonControl());
            down = AddChild("down", new ButtonControl());
            left = AddChild("left", new ButtonControl());
            right = AddChild("right", new ButtonControl());
        }
    }

    /// <summary>A gamepad stick with up/down/left/right buttons.</summary>
    public class StickControl : Vector2Control
    {
        public ButtonControl up { get; }
        public ButtonControl down { get; }
        public ButtonControl left { get; }
        public ButtonControl right { get; }

        public StickControl()
        {
            layout = "Stick";
            up = AddChild("up", new ButtonControl());
            down = AddChild("down", new ButtonControl());
            left = AddChild("left", new ButtonControl());
            right = AddChild("right", new ButtonControl());
        }

        public override void SetValue(Vector2 newValue)
        {
            base.SetValue(newValue);
            up.SetValue(Mathf.Max(0f, newValue.y));
            down.SetValue(Mathf.Max(0f, -newValue.y));
            left.SetValue(Mathf.Max(0f, -newValue.x));
            right.SetValue(Mathf.Max(0f, newValue.x));
        }
    }

    /// <summary>A gamepad d-pad: four buttons read together as a Vector2.</summary>
    public class DpadControl : Vector2Control
    {
        public ButtonControl up { get; }
        public ButtonControl down { get; }
        public ButtonControl left { get; }
        public ButtonControl right { get; }

        /// <summary>
        /// Unlike Unity, which reads the d-pad's Vector2 from its four buttons, this stub keeps the
        /// two apart: pressing up leaves the value at zero, and SetValue sets x and y but no
        /// button.
        /// </summary>
        public DpadControl()
        {
            layout = "Dpad";
            up = AddChild("up", new ButtonControl(), "Up");
            down = AddChild("down", new ButtonControl(), "Down");
            left = AddChild("left", new ButtonControl(), "Left");
            right = AddChild("right", new ButtonControl(), "Right");
        }
    }
}
