using UnityEngine;

[System.Serializable]
public class PCButtons
{
    public Sprite Mouse;
    public Sprite Key;
    public Sprite FatButton;

    /// <summary>
    /// Takes a display string such as "Left Button", not a binding path.
    /// </summary>
    public Sprite GetSpriteFromBinding(string bindingName)
    {
        // Mouse button names will always be the same
        if (bindingName == "Left Button" ||
            bindingName == "Right Button" ||
            bindingName == "Middle Button")
        {
            return Mouse;
        }

        // Bigger spaces fit 2 characters like Tab/Ctrl/Shift
        if (bindingName.Length >= 2)
        {
            return FatButton;
        }

        return Key;
    }
}
