using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// The game's input layer over Global.GameInput. The asset has a "Player" map (the controls,
/// which DisableInputs turns off) and a "UI" map (menus, which stay on). Each action has its
/// keyboard or mouse binding first and its gamepad binding second.
/// </summary>
public static class InputManager
{
    public enum InputType { Mouse, Keyboard, Gamepad }

    public const string PlayerMapName = "Player";

    public static event Action<InputType> OnInputChanged = delegate { };

    private static readonly Dictionary<string, InputActionReference> references = new Dictionary<string, InputActionReference>();
    private static InputActionAsset trackedAsset;
    private static bool inputsEnabled = true;

    private static InputType currentInputType = InputType.Mouse;

    /// <summary>
    /// Reading it starts following the devices (prompts read it before any button is polled).
    /// </summary>
    public static InputType CurrentInputType
    {
        get
        {
            Initialize();
            return currentInputType;
        }
        private set => currentInputType = value;
    }

    public static bool InputsEnabled => inputsEnabled;

    public static InputActionReference Use => GetReference("Use");
    public static InputActionReference Use2 => GetReference("Use2");
    public static InputActionReference Look => GetReference("Look");
    public static InputActionReference Swing => GetReference("Swing");
    public static InputActionReference EquipUnarmed => GetReference("EquipUnarmed");
    public static InputActionReference SwapWeapon => GetReference("SwapWeapon");
    public static InputActionReference CloseMenu => GetReference("CloseMenu");
    public static InputActionReference MainMenu => GetReference("MainMenu");
    public static InputActionReference StatsScreen => GetReference("StatsScreen");
    public static InputActionReference ProgressScreen => GetReference("ProgressScreen");
    public static InputActionReference HideUi => GetReference("HideUi");

    public static void EnableInputs()
    {
        Initialize();
        inputsEnabled = true;
        PlayerMap?.Enable();
    }

    public static void DisableInputs()
    {
        Initialize();
        inputsEnabled = false;
        PlayerMap?.Disable();
    }

    /// <summary>
    /// True on the frame the button went down. Unless ignoreDisabled is set (menu keys), nothing
    /// is reported while inputs are disabled or the game is paused.
    /// </summary>
    public static bool OnButtonDown(InputActionReference inputActionReference, bool ignoreDisabled = false)
    {
        if (!IsReadable(inputActionReference, ignoreDisabled))
        {
            return false;
        }
        return inputActionReference.action.WasPressedThisFrame();
    }

    /// <summary>
    /// True on the frame the button came up, with the same rule as OnButtonDown.
    /// </summary>
    public static bool OnButtonUp(InputActionReference inputActionReference, bool ignoreDisabled = false)
    {
        if (!IsReadable(inputActionReference, ignoreDisabled))
        {
            return false;
        }
        return inputActionReference.action.WasReleasedThisFrame();
    }

    /// <summary>
    /// True while the button is down and its action is on (player controls are off while inputs
    /// are disabled).
    /// </summary>
    public static bool OnButtonHeld(InputActionReference inputActionReference)
    {
        Initialize();
        var action = inputActionReference.action;
        return action.enabled && action.IsPressed();
    }

    public static Vector2 GetDirection(InputActionReference inputActionReference)
    {
        Initialize();
        var action = inputActionReference.action;
        return action.enabled ? action.ReadValue<Vector2>() : Vector2.zero;
    }

    private static bool IsReadable(InputActionReference inputActionReference, bool ignoreDisabled)
    {
        Initialize();
        if (!ignoreDisabled && (!inputsEnabled || GameSession.GamePaused))
        {
            return false;
        }
        return inputActionReference.action.enabled;
    }

    private static InputActionMap PlayerMap => trackedAsset ? trackedAsset.FindActionMap(PlayerMapName) : null;

    private static InputActionReference GetReference(string actionName)
    {
        Initialize();
        if (!references.TryGetValue(actionName, out var reference))
        {
            reference = InputActionReference.Create(Global.GameInput.FindAction(actionName, true));
            references.Add(actionName, reference);
        }
        return reference;
    }

    /// <summary>
    /// Runs once for each input asset Global holds (a new Global is a new game): turns all its
    /// actions on, with inputs enabled, and follows the device of every action used.
    /// </summary>
    private static void Initialize()
    {
        if (!Global.Exists)
        {
            return;
        }
        var gameInput = Global.GameInput;
        if (gameInput == trackedAsset || !gameInput)
        {
            return;
        }

        if (trackedAsset)
        {
            foreach (var actionMap in trackedAsset.actionMaps)
            {
                foreach (var action in actionMap.actions)
                {
                    action.started -= OnActionUsed;
                    action.performed -= OnActionUsed;
                }
            }
        }
        references.Clear();
        trackedAsset = gameInput;
        inputsEnabled = true;
        CurrentInputType = InputType.Mouse;

        foreach (var actionMap in trackedAsset.actionMaps)
        {
            foreach (var action in actionMap.actions)
            {
                action.started += OnActionUsed;
                action.performed += OnActionUsed;
            }
        }

        trackedAsset.Enable();
    }

    private static void OnActionUsed(InputAction.CallbackContext context)
    {
        var device = context.control?.device;
        InputType inputType;
        if (device is Gamepad)
        {
            inputType = InputType.Gamepad;
        }
        else if (device is Keyboard)
        {
            inputType = InputType.Keyboard;
        }
        else if (device is Mouse)
        {
            inputType = InputType.Mouse;
        }
        else
        {
            return;
        }

        if (inputType != currentInputType)
        {
            CurrentInputType = inputType;
            OnInputChanged(inputType);
        }
    }
}
