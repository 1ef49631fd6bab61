// Stand-in for Unity's Input System: the devices (Keyboard, Mouse, Gamepad) with their controls as plain state and `.current` set by InputSystem.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    /// <summary>A device: the root control of its controls.</summary>
    public class InputDevice : InputControl
    {
        private int m_UpdatedFrame = int.MinValue;

        public InputDevice()
        {
            layout = GetType().Name;
        }

        public int deviceId { get; internal set; }
        public bool added { get; internal set; }
        public double lastUpdateTime { get; private set; }

        public virtual void MakeCurrent()
        {
            InputSystem.SetCurrent(this);
        }

        internal void MarkUpdated()
        {
            m_UpdatedFrame = InputSystem.EventFrame();
            lastUpdateTime = Time.realtimeSinceStartup;
        }
    }

    public class Keyboard : InputDevice
    {
        private static readonly string[] KeyNames =
        {
            "space", "enter", "tab", "backquote", "quote", "semicolon", "comma", "period", "slash", "backslash",
            "leftBracket", "rightBracket", "minus", "equals", "leftShift", "rightShift", "leftAlt", "rightAlt",
            "leftCtrl", "rightCtrl", "leftMeta", "rightMeta", "contextMenu", "escape", "leftArrow", "rightArrow",
            "upArrow", "downArrow", "backspace", "pageDown", "pageUp", "home", "end", "insert", "delete", "capsLock",
            "numLock", "printScreen", "scrollLock", "pause", "numpadEnter", "numpadDivide", "numpadMultiply",
            "numpadPlus", "numpadMinus", "numpadPeriod", "numpadEquals",
        };

        public Keyboard()
        {
            // Unity's Keyboard also has a typed property for each key (spaceKey, aKey and the
            // like) and an indexer by Key. This stub exposes only anyKey, so every other key is
            // reachable only as a named child.
            anyKey = AddChild("anyKey", new AnyKeyControl(), "Any Key");
            foreach (string key in KeyNames)
            {
                AddChild(key, new KeyControl(), InputControlPath.ReadableControlName(key, false));
            }
            for (char c = 'a'; c <= 'z'; c++)
            {
                AddChild(c.ToString(), new KeyControl(), char.ToUpperInvariant(c).ToString());
            }
            for (int i = 0; i <= 9; i++)
            {
                AddChild(i.ToString(), new KeyControl(), i.ToString(), null, "digit" + i);
                AddChild("numpad" + i, new KeyControl(), "Numpad " + i);
            }
            for (int i = 1; i <= 12; i++)
            {
                AddChild("f" + i, new KeyControl(), "F" + i);
            }
            // In Unity, shift, ctrl and alt are pressed whenever either side's key is pressed.
            // Here they are separate KeyControls that pressing leftShift or rightShift does not
            // change.
            AddChild("shift", new KeyControl(), "Shift");
            AddChild("ctrl", new KeyControl(), "Control", "Ctrl");
            AddChild("alt", new KeyControl(), "Alt");
        }

        public static Keyboard current => InputSystem.GetCurrent<Keyboard>();

        public AnyKeyControl anyKey { get; }

        internal void UpdateAnyKey()
        {
            bool any = false;
            foreach (InputControl child in children)
            {
                if (child != anyKey && child is ButtonControl button && button.isPressed)
                {
                    any = true;
                    break;
                }
            }
            if (any != anyKey.isPressed)
            {
                anyKey.SetValue(any ? 1f : 0f);
            }
        }
    }

    public class Pointer : InputDevice
    {
        public Pointer()
        {
            position = AddChild("position", new Vector2Control(), "Position");
            delta = AddChild("delta", new DeltaControl(), "Delta");
            press = AddChild("press", new ButtonControl(), "Press");
        }

        public Vector2Control position { get; }
        public DeltaControl delta { get; }
        public ButtonControl press { get; }
    }

    public class Mouse : Pointer
    {
        public Mouse()
        {
            scroll = AddChild("scroll", new DeltaControl(), "Scroll");
            leftButton = AddChild("leftButton", new ButtonControl(), "Left Button", "LMB");
            rightButton = AddChild("rightButton", new ButtonControl(), "Right Button", "RMB");
            middleButton = AddChild("middleButton", new ButtonControl(), "Middle Button", "MMB");
            forwardButton = AddChild("forwardButton", new ButtonControl(), "Forward");
            backButton = AddChild("backButton", new ButtonControl(), "Back");
        }

        public static new Mouse current => InputSystem.GetCurrent<Mouse>();

        public DeltaControl scroll { get; }
        public ButtonControl leftButton { get; }
        public ButtonControl rightButton { get; }
        public ButtonControl middleButton { get; }
        public ButtonControl forwardButton { get; }
        public ButtonControl backButton { get; }

        /// <summary>Stand-in only: every position given to WarpCursorPosition, in order.</summary>
        public List<Vector2> WarpedPositions { get; } = new List<Vector2>();

        /// <summary>Moves the cursor: the stand-in sets position and records the call.</summary>
        public void WarpCursorPosition(Vector2 position)
        {
            WarpedPositions.Add(position);
            this.position.SetValue(position);
        }
    }

    public class Gamepad : InputDevice
    {
        public Gamepad()
        {
            // Unity's Gamepad also has aButton, crossButton and similar properties for the face
            // buttons; this stub has only the compass-named ones.
            buttonSouth = AddChild("buttonSouth", new ButtonControl(), "Button South", "A", "a", "cross");
            buttonEast = AddChild("buttonEast", new ButtonControl(), "Button East", "B", "b", "circle");
            buttonWest = AddChild("buttonWest", new ButtonControl(), "Button West", "X", "x", "square");
            buttonNorth = AddChild("buttonNorth", new ButtonControl(), "Button North", "Y", "y", "triangle");
            leftShoulder = AddChild("leftShoulder", new ButtonControl(), "Left Shoulder", "LB");
            rightShoulder = AddChild("rightShoulder", new ButtonControl(), "Right Shoulder", "RB");
            leftTrigger = AddChild("leftTrigger", new ButtonControl(), "Left Trigger", "LT");
            rightTrigger = AddChild("rightTrigger", new ButtonControl(), "Right Trigger", "RT");
            leftStick = AddChild("leftStick", new StickControl(), "Left Stick", "LS");
            rightStick = AddChild("rightStick", new StickControl(), "Right Stick", "RS");
            leftStickButton = AddChild("leftStickPress", new ButtonControl(), "Left Stick Press", "LSB");
            rightStickButton = AddChild("rightStickPress", new ButtonControl(), "Right Stick Press", "RSB");
            startButton = AddChild("start", new ButtonControl(), "Start");
            selectButton = AddChild("select", new ButtonControl(), "Select");
            dpad = AddChild("dpad", new DpadControl(), "D-Pad");
        }

        public static Gamepad current => InputSystem.GetCurrent<Gamepad>();

        public ButtonControl buttonSouth { get; }
        public ButtonControl buttonEast { get; }
        public ButtonControl buttonWest { get; }
        public ButtonControl buttonNorth { get; }
        public ButtonControl leftShoulder { get; }
        public ButtonControl rightShoulder { get; }
        public ButtonControl leftTrigger { get; }
        public ButtonControl rightTrigger { get; }
        public StickControl leftStick { get; }
        public StickControl rightStick { get; }
        public ButtonControl leftStickButton { get; }
        public ButtonControl rightStickButton { get; }
        public ButtonControl startButton { get; }
        public ButtonControl selectButton { get; }
        public DpadControl dpad { get; }
    }
}
