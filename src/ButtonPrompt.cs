/*
 * Shows the sprite and label for an input action's binding. It refreshes on enable, on start, when
 * the input device type changes and when a binding is remapped. DoSetUp takes the second binding
 * on gamepad when one exists, otherwise the first. It shows an Xbox sprite if the path maps to
 * one, or the binding text on a key sprite.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class ButtonPrompt : MonoBehaviour
{
    [SerializeField]
    private Image promptImage;
    [SerializeField]
    private Image promptBackground;
    [SerializeField]
    private TextMeshProUGUI promptText;
    [SerializeField]
    private InputActionReference inputActionReference;

    [SerializeField]
    private PCButtons pcButtons;
    [SerializeField]
    private XboxButtons xboxButtons;

    /// <summary>
    /// Set through the property to override the serialized reference; while it is null the
    /// serialized one is used.
    /// </summary>
    private InputActionReference currentActionReference;

    public InputActionReference InputActionReference
    {
        get
        {
            return currentActionReference == null ? inputActionReference : currentActionReference;
        }
        set
        {
            currentActionReference = value;
            DoSetUp(InputManager.CurrentInputType);
        }
    }

    private void Awake()
    {
        InputManager.OnInputChanged += DoSetUp;
        InputMapper.OnBindingUpdated += UpdateBindings;
    }

    private void OnDestroy()
    {
        InputManager.OnInputChanged -= DoSetUp;
        InputMapper.OnBindingUpdated -= UpdateBindings;
    }

    void OnEnable()
    {
        UpdateBindings();
    }

    private void Start()
    {
        UpdateBindings();
    }

    private void UpdateBindings()
    {
        DoSetUp(InputManager.CurrentInputType);
    }

    private void DoSetUp(InputManager.InputType inputType)
    {
        // A gamepad with fewer than two bindings falls back to binding 0, so a keyboard-only
        // action finds no Xbox sprite and shows its key text on the wide button.
        var effectivePath = inputType == InputManager.InputType.Gamepad && InputActionReference.action.bindings.Count >= 2 ? InputActionReference.action.bindings[1].effectivePath : InputActionReference.action.bindings[0].effectivePath;
        var displayString = inputType == InputManager.InputType.Gamepad && InputActionReference.action.bindings.Count >= 2 ? InputActionReference.action.bindings[1].ToDisplayString() : InputActionReference.action.bindings[0].ToDisplayString();
        
        promptText.text = string.Empty;
        promptText.color = Color.white;

        if (inputType == InputManager.InputType.Gamepad)
        {
            // Some buttons aren't set up, so this will be null, showing the text prompt instead
            var sprite = xboxButtons.GetSpriteFromBinding(effectivePath);
            if (sprite == null)
            {
                promptText.text = displayString;
                promptImage.sprite = pcButtons.FatButton;
            }
            else 
            {
                promptImage.sprite = sprite;
                // With a gamepad sprite found, the text is filled but made clear, so only the
                // sprite shows.
                promptText.text = "12";
                promptText.color = Color.clear;
            }
        }
        else
        {
            promptText.text = displayString;
            promptImage.sprite = pcButtons.GetSpriteFromBinding(displayString);
        }

        // Only the wide button may stretch to fit its text; every other sprite keeps its aspect.
        promptImage.preserveAspect = promptImage.sprite != pcButtons.FatButton;
    }
}
