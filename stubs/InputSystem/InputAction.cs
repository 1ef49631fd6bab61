// Stand-in for Unity's Input System: InputAction (bindings, phases, callbacks, per-frame queries) and its CallbackContext, plus the stand-in-only host calls Press/Release/SetValue.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public enum InputActionType
    {
        Value,
        Button,
        PassThrough,
    }

    public enum InputActionPhase
    {
        Disabled,
        Waiting,
        Started,
        Performed,
        Canceled,
    }

    /// <summary>A named action with bindings, driven by the host through Press/Release/SetValue or by control presses.</summary>
    public sealed class InputAction : ICloneable, IDisposable
    {
        private const float DefaultPressPoint = 0.5f;
        private const int Never = int.MinValue;

        internal InputActionMap m_ActionMap;
        internal bool m_Singleton;

        private InputActionPhase m_Phase = InputActionPhase.Waiting;
        private object m_Value;
        private bool m_Pressed;
        private int m_PressedFrame = Never;
        private int m_ReleasedFrame = Never;
        private int m_PerformedFrame = Never;
        private int m_CompletedFrame = Never;
        private double m_StartTime;
        private InputControl m_HostControl;

        public InputAction(string name = null, InputActionType type = default, string binding = null, string interactions = null, string processors = null, string expectedControlType = null)
        {
            this.name = name;
            this.type = type;
            // Interactions and processors are stored but never applied. A hold or tap interaction
            // or an invert processor changes nothing here, unlike in Unity.
            this.interactions = interactions;
            this.processors = processors;
            this.expectedControlType = expectedControlType;
            m_Singleton = true;
            m_ActionMap = new InputActionMap(name);
            m_ActionMap.AddActionInternal(this);
            id = InputBinding.MakeId("/" + name);
            if (!string.IsNullOrEmpty(binding))
            {
                m_ActionMap.AddBindingInternal(new InputBinding(binding, name, interactions: null, processors: null));
            }
        }

        internal InputAction(InputActionMap map, string name, InputActionType type, Guid id)
        {
            m_ActionMap = map;
            this.name = name;
            this.type = type;
            this.id = id;
        }

        public string name { get; internal set; }
        public InputActionType type { get; internal set; }
        public Guid id { get; internal set; }
        public string expectedControlType { get; set; }
        public string interactions { get; internal set; }
        public string processors { get; internal set; }
        /// <summary>
        /// This is stored only. Enabling the action here never checks the bound controls' current
        /// state, which Unity does when this is set.
        /// </summary>
        public bool wantsInitialStateCheck { get; set; }

        /// <summary>The map this action belongs to; null for an action made on its own.</summary>
        public InputActionMap actionMap => m_Singleton ? null : m_ActionMap;

        public ReadOnlyArray<InputBinding> bindings => new ReadOnlyArray<InputBinding>(m_ActionMap.BindingsOf(this));

        public bool enabled { get; private set; }

        public InputActionPhase phase => enabled ? m_Phase : InputActionPhase.Disabled;

        public bool inProgress => phase == InputActionPhase.Started || phase == InputActionPhase.Performed;

        /// <summary>True in the frame in which the action was performed.</summary>
        public bool triggered => WasPerformedThisFrame();

        public InputControl activeControl { get; private set; }

        public event Action<CallbackContext> started;

        public event Action<CallbackContext> performed;

        public event Action<CallbackContext> canceled;

        public void Enable()
        {
            if (enabled)
            {
                return;
            }
            EnableSilently();
            InputSystem.NotifyActionChange(this, InputActionChange.ActionEnabled);
        }

        public void Disable()
        {
            if (!enabled)
            {
                return;
            }
            DisableSilently();
            InputSystem.NotifyActionChange(this, InputActionChange.ActionDisabled);
        }

        internal void EnableSilently()
        {
            if (enabled)
            {
                return;
            }
            enabled = true;
            m_Phase = InputActionPhase.Waiting;
            InputSystem.s_EnabledActions.Add(this);
        }

        internal void DisableSilently()
        {
            if (!enabled)
            {
                return;
            }
            CancelIfInProgress(activeControl);
            ClearState();
            enabled = false;
            InputSystem.s_EnabledActions.Remove(this);
        }

        /// <summary>Cancels the action if it is in progress and clears its state; it stays enabled.</summary>
        public void Reset()
        {
            CancelIfInProgress(activeControl);
            ClearState();
        }

        public void Dispose()
        {
            Disable();
        }

        public InputAction Clone()
        {
            var clone = new InputAction(name, type, null, interactions, processors, expectedControlType);
            foreach (InputBinding binding in bindings)
            {
                InputBinding copy = binding;
                copy.action = name;
                clone.m_ActionMap.AddBindingInternal(copy);
            }
            return clone;
        }

        object ICloneable.Clone() => Clone();

        public TValue ReadValue<TValue>() where TValue : struct
        {
            return ConvertValue<TValue>(enabled ? m_Value : null, this);
        }

        public bool IsPressed() => enabled && m_Pressed;

        public bool WasPressedThisFrame() => enabled && m_PressedFrame == Time.frameCount;

        public bool WasReleasedThisFrame() => enabled && m_ReleasedFrame == Time.frameCount;

        public bool WasPerformedThisFrame() => enabled && m_PerformedFrame == Time.frameCount;

        public override string ToString()
        {
            string actionName = name ?? "<Unnamed>";
            return actionMap != null ? actionMap.name + "/" + actionName : actionName;
        }

        // ---- Stand-in-only host calls ----

        /// <summary>
        /// Stand-in only: presses the action (value 1, button down) as if the control at
        /// <paramref name="controlPath"/> (default: the first binding whose device is present) were pressed;
        /// raises started and performed and marks the press frame. Ignored while the action is disabled.
        /// </summary>
        public void Press(string controlPath = null)
        {
            InputControl control = PickControl(controlPath);
            m_HostControl = control;
            if (control is ButtonControl button && !button.isPressed)
            {
                button.SetValue(1f);
            }
            ApplyValue(1f, control);
        }

        /// <summary>Stand-in only: releases the action (value 0); raises canceled and marks the release frame.</summary>
        public void Release()
        {
            InputControl control = activeControl ?? m_HostControl;
            if (control is ButtonControl button && button.isPressed)
            {
                button.SetValue(0f);
            }
            if (m_Value is Vector2)
            {
                ApplyValue(Vector2.zero, control);
            }
            else
            {
                ApplyValue(0f, control);
            }
        }

        /// <summary>
        /// Stand-in only: sets the action's value (e.g. a Vector2 for a move or look action) from the control
        /// at <paramref name="controlPath"/>; a non-zero value starts and performs it, a zero value cancels it.
        /// </summary>
        public void SetValue<TValue>(TValue value, string controlPath = null) where TValue : struct
        {
            InputControl control = PickControl(controlPath);
            m_HostControl = control;
            if (control is InputControl<TValue> typed)
            {
                typed.SetValue(value);
            }
            ApplyValue(value, control);
        }

        private InputControl PickControl(string controlPath)
        {
            if (!string.IsNullOrEmpty(controlPath))
            {
                return InputSystem.ResolveControl(controlPath, true) ?? Keyboard.current?.anyKey;
            }
            foreach (InputBinding binding in bindings)
            {
                if (binding.isComposite || string.IsNullOrEmpty(binding.effectivePath))
                {
                    continue;
                }
                InputControl control = InputSystem.ResolveControl(binding.effectivePath, false);
                if (control != null)
                {
                    return control;
                }
            }
            return (InputControl)Keyboard.current?.anyKey ?? Mouse.current;
        }

        private static float Magnitude(object value)
        {
            switch (value)
            {
                case null: return 0f;
                case float f: return Mathf.Abs(f);
                case double d: return (float)Math.Abs(d);
                case int i: return Math.Abs(i);
                case bool b: return b ? 1f : 0f;
                case Vector2 v: return v.magnitude;
                case Vector3 v3: return v3.magnitude;
                default: return value.Equals(Activator.CreateInstance(value.GetType())) ? 0f : 1f;
            }
        }

        /// <summary>Moves the action to the state the new value gives, raising the callbacks as Unity does for its type.</summary>
        private void ApplyValue(object value, InputControl control)
        {
            if (!enabled)
            {
                return;
            }
            float magnitude = Magnitude(value);
            bool actuated = magnitude > 0f;
            bool pressedNow = magnitude >= DefaultPressPoint;
            bool wasPressed = m_Pressed;
            int frame = InputSystem.EventFrame();
            if (pressedNow && !wasPressed)
            {
                m_Pressed = true;
                m_PressedFrame = frame;
            }
            else if (!pressedNow && wasPressed)
            {
                m_Pressed = false;
                m_ReleasedFrame = frame;
            }

            switch (type)
            {
                case InputActionType.Button:
                    // A Button action here starts and performs together only when the value
                    // crosses 0.5, and cancels when it drops back below. A value between 0 and 0.5
                    // raises nothing, while Unity's default button behaviour already starts on any
                    // actuation.
                    if (pressedNow && !wasPressed)
                    {
                        m_Value = value;
                        activeControl = control;
                        if (m_Phase == InputActionPhase.Waiting)
                        {
                            ChangePhase(InputActionPhase.Started, control);
                        }
                        ChangePhase(InputActionPhase.Performed, control);
                    }
                    else if (pressedNow)
                    {
                        m_Value = value;
                    }
                    else if (wasPressed || inProgress)
                    {
                        CancelIfInProgress(control);
                    }
                    break;
                case InputActionType.Value:
                    // Every non-zero value performs again here, even one equal to the last,
                    // whereas Unity performs a Value action only when its value changes.
                    if (actuated)
                    {
                        m_Value = value;
                        activeControl = control;
                        if (m_Phase == InputActionPhase.Waiting)
                        {
                            ChangePhase(InputActionPhase.Started, control);
                        }
                        ChangePhase(InputActionPhase.Performed, control);
                    }
                    else
                    {
                        CancelIfInProgress(control);
                    }
                    break;
                default:
                    m_Value = actuated ? value : null;
                    activeControl = control;
                    ChangePhase(InputActionPhase.Performed, control);
                    if (!actuated)
                    {
                        m_Phase = InputActionPhase.Waiting;
                        activeControl = null;
                    }
                    break;
            }
        }

        private void CancelIfInProgress(InputControl control)
        {
            if (!enabled || (m_Phase != InputActionPhase.Started && m_Phase != InputActionPhase.Performed))
            {
                return;
            }
            if (m_Pressed)
            {
                m_Pressed = false;
                m_ReleasedFrame = InputSystem.EventFrame();
            }
            m_Value = null;
            ChangePhase(InputActionPhase.Canceled, control);
            m_Phase = InputActionPhase.Waiting;
            activeControl = null;
        }

        private void ChangePhase(InputActionPhase newPhase, InputControl control)
        {
            if (m_Phase == InputActionPhase.Performed && newPhase != InputActionPhase.Performed)
            {
                m_CompletedFrame = InputSystem.EventFrame();
            }
            if (newPhase == InputActionPhase.Started)
            {
                m_StartTime = Time.realtimeSinceStartup;
            }
            m_Phase = newPhase;
            var context = new CallbackContext(this, control, newPhase, m_Value, m_StartTime);
            switch (newPhase)
            {
                case InputActionPhase.Started:
                    InputSystem.NotifyActionChange(this, InputActionChange.ActionStarted);
                    m_ActionMap.RaiseActionTriggered(context);
                    started?.Invoke(context);
                    break;
                case InputActionPhase.Performed:
                    m_PerformedFrame = InputSystem.EventFrame();
                    InputSystem.NotifyActionChange(this, InputActionChange.ActionPerformed);
                    m_ActionMap.RaiseActionTriggered(context);
                    performed?.Invoke(context);
                    break;
                case InputActionPhase.Canceled:
                    InputSystem.NotifyActionChange(this, InputActionChange.ActionCanceled);
                    m_ActionMap.RaiseActionTriggered(context);
                    canceled?.Invoke(context);
                    break;
            }
        }

        private void ClearState()
        {
            m_Phase = InputActionPhase.Waiting;
            m_Value = null;
            m_Pressed = false;
            m_PressedFrame = Never;
            m_ReleasedFrame = Never;
            m_PerformedFrame = Never;
            m_CompletedFrame = Never;
            activeControl = null;
        }

        /// <summary>Used by InputSystem.ResetStatics: disabled and cleared, without callbacks.</summary>
        internal void ForgetState()
        {
            ClearState();
            enabled = false;
        }

        internal static TValue ConvertValue<TValue>(object value, InputAction action) where TValue : struct
        {
            switch (value)
            {
                case null:
                    return default;
                case TValue typed:
                    return typed;
            }
            object converted = null;
            if (typeof(TValue) == typeof(float) && value is IConvertible)
            {
                converted = Convert.ToSingle(value);
            }
            else if (typeof(TValue) == typeof(double) && value is IConvertible)
            {
                converted = Convert.ToDouble(value);
            }
            else if (typeof(TValue) == typeof(int) && value is IConvertible)
            {
                converted = Convert.ToInt32(value);
            }
            else if (typeof(TValue) == typeof(bool))
            {
                converted = Magnitude(value) >= DefaultPressPoint;
            }
            else if (typeof(TValue) == typeof(Vector3) && value is Vector2 v2)
            {
                converted = (Vector3)v2;
            }
            if (converted != null)
            {
                return (TValue)converted;
            }
            throw new InvalidOperationException($"Cannot read value of type '{typeof(TValue).Name}' from action '{action}' (its value is a '{value.GetType().Name}')");
        }

        /// <summary>What a started/performed/canceled callback receives.</summary>
        public struct CallbackContext
        {
            /// <summary>
            /// Unity's CallbackContext offers ReadValue&lt;TValue&gt;(), ReadValueAsButton() and
            /// duration. This one keeps the value but has no way to read it, so a callback can get
            /// it only through the action's ReadValue.
            /// </summary>
            private readonly object m_Value;

            internal CallbackContext(InputAction action, InputControl control, InputActionPhase phase, object value, double startTime)
            {
                this.action = action;
                this.control = control;
                this.phase = phase;
                m_Value = value;
                this.startTime = startTime;
                time = Time.realtimeSinceStartup;
            }

            public InputAction action { get; }
            public InputControl control { get; }
            public InputActionPhase phase { get; }
            public bool performed => phase == InputActionPhase.Performed;
            public double time { get; }
            public double startTime { get; }

            public override string ToString() => $"{{ action={action} phase={phase} control={control} }}";
        }
    }
}
