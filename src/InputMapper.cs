using System;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Rebinds Global.GameInput's actions from the controls menu and keeps the binding overrides in
/// PlayerPrefs.
/// </summary>
public static class InputMapper
{
    public const string BindingsKey = "Input Bindings";

    public static event Action OnBindingUpdated = delegate { };

    public static bool AnyBindPending { get; private set; }

    public static void LoadBindings()
    {
        if (!PlayerPrefs.HasKey(BindingsKey))
        {
            return;
        }
        Global.GameInput.LoadBindingOverridesFromJson(PlayerPrefs.GetString(BindingsKey));
    }

    public static void ResetBindings()
    {
        Global.GameInput.RemoveAllBindingOverrides();
        PlayerPrefs.DeleteKey(BindingsKey);
        PlayerPrefs.Save();
        OnBindingUpdated();
    }

    /// <summary>
    /// Waits for the next input and binds it to the action's binding for the input type in use
    /// (its gamepad binding on a gamepad, otherwise its keyboard or mouse binding). Escape cancels.
    /// </summary>
    public static void StartRebindActions(UI.RebindActionUI ui, InputActionReference inputActionReference)
    {
        var action = inputActionReference.action;
        var gamepad = InputManager.CurrentInputType == InputManager.InputType.Gamepad;
        var bindingIndex = GetBindingIndex(action, gamepad);
        if (bindingIndex < 0)
        {
            return;
        }

        AnyBindPending = true;
        // An action must be off while it is rebound.
        var wasEnabled = action.enabled;
        action.Disable();

        void EndRebind(InputActionRebindingExtensions.RebindingOperation operation)
        {
            operation.Dispose();
            if (wasEnabled)
            {
                action.Enable();
            }
            AnyBindPending = false;
        }

        // The waiting window names the action and the kind of input that will be bound.
        ui.UpdateWaitingText($"{ui.TitleText.text} ({(gamepad ? "gamepad" : "keyboard / mouse")})");

        var rebindingOperation = action.PerformInteractiveRebinding(bindingIndex);
        if (gamepad)
        {
            rebindingOperation.WithControlsExcluding("<Keyboard>").WithControlsExcluding("<Mouse>");
        }
        else
        {
            // Moving the mouse is not a binding.
            rebindingOperation.WithControlsExcluding("<Gamepad>").WithControlsExcluding("<Mouse>/position").WithControlsExcluding("<Mouse>/delta");
        }
        rebindingOperation
            .WithCancelingThrough("<Keyboard>/escape")
            .OnMatchWaitForAnother(0.1f)
            .OnComplete(operation =>
            {
                EndRebind(operation);
                SaveBindings();
                OnBindingUpdated();
            })
            .OnCancel(EndRebind)
            .Start();
    }

    private static void SaveBindings()
    {
        PlayerPrefs.SetString(BindingsKey, Global.GameInput.SaveBindingOverridesAsJson());
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The first binding of the wanted kind, told apart by its groups as RebindActionUI does; -1
    /// when there is none.
    /// </summary>
    private static int GetBindingIndex(InputAction action, bool gamepad)
    {
        for (int i = 0; i < action.bindings.Count; i++)
        {
            var binding = action.bindings[i];
            if (binding.isComposite || binding.isPartOfComposite)
            {
                continue;
            }
            var groups = binding.groups ?? string.Empty;
            var keyboardOrMouse = groups.Contains("Keyboard") || groups.Contains("Mouse");
            if (keyboardOrMouse != gamepad)
            {
                return i;
            }
        }
        return -1;
    }
}
