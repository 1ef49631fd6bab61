/*
 * Maps an Input System gamepad control path to the matching Xbox button sprite by exact string
 * comparison. It covers the four face buttons, bumpers, triggers, stick presses and the four d-pad
 * directions. Any other path, including null, returns null, which ButtonPrompt treats as having no
 * sprite, so it shows the binding text instead.
 */
using UnityEngine;

[System.Serializable]
public class XboxButtons
{
    public Sprite AButton;
    public Sprite BButton;
    public Sprite XButton;
    public Sprite YButton;
    public Sprite LeftBumper;
    public Sprite RightBumper;
    public Sprite LeftTrigger;
    public Sprite RightTrigger;
    public Sprite LeftStickPress;
    public Sprite RightStickPress;
    public Sprite Background;
    public Sprite DpadLeft;
    public Sprite DpadRight;
    public Sprite DpadUp;
    public Sprite DpadDown;

    public Sprite GetSpriteFromBinding(string bindingPath)
    {
        if (bindingPath == "<Gamepad>/rightTrigger")
        {
            return RightTrigger;
        }

        if (bindingPath == "<Gamepad>/leftTrigger")
        {
            return LeftTrigger;
        }

        // The Input System names the bumpers leftShoulder and rightShoulder.
        if (bindingPath == "<Gamepad>/rightShoulder")
        {
            return RightBumper;
        }

        if (bindingPath == "<Gamepad>/leftShoulder")
        {
            return LeftBumper;
        }

        // Face buttons use compass names: south maps to A, east to B, west to X and north to Y.
        if (bindingPath == "<Gamepad>/buttonSouth")
        {
            return AButton;
        }

        if (bindingPath == "<Gamepad>/buttonEast")
        {
            return BButton;
        }

        if (bindingPath == "<Gamepad>/buttonWest")
        {
            return XButton;
        }

        if (bindingPath == "<Gamepad>/buttonNorth")
        {
            return YButton;
        }

        if (bindingPath == "<Gamepad>/leftStickPress")
        {
            return LeftStickPress;
        }

        if (bindingPath == "<Gamepad>/rightStickPress")
        {
            return RightStickPress;
        }

        // Paths must match exactly, so different casing or extra segments fall through to null.
        if (bindingPath == "<Gamepad>/dpad/up")
        {
            return DpadUp;
        }

        if (bindingPath == "<Gamepad>/dpad/down")
        {
            return DpadDown;
        }

        if (bindingPath == "<Gamepad>/dpad/right")
        {
            return DpadRight;
        }

        if (bindingPath == "<Gamepad>/dpad/left")
        {
            return DpadLeft;
        }

        return null;
    }
}
