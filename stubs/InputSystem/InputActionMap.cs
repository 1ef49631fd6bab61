// Stand-in for Unity's Input System: InputActionMap (a named set of actions and the bindings that name them), IInputActionCollection(2) and InputControlScheme.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public interface IInputActionCollection : IEnumerable<InputAction>
    {
        ReadOnlyArray<InputControlScheme> controlSchemes { get; }
        void Enable();
        void Disable();
    }

    public interface IInputActionCollection2 : IInputActionCollection
    {
        InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false);
        int FindBinding(InputBinding mask, out InputAction action);
    }

    /// <summary>A control scheme of an asset ("Keyboard&amp;Mouse", "Gamepad") with its binding group and devices.</summary>
    public struct InputControlScheme : IEquatable<InputControlScheme>
    {
        public InputControlScheme(string name, IEnumerable<DeviceRequirement> devices = null, string bindingGroup = null)
        {
            this.name = name;
            this.bindingGroup = string.IsNullOrEmpty(bindingGroup) ? name : bindingGroup;
            deviceRequirements = devices == null ? new ReadOnlyArray<DeviceRequirement>(new DeviceRequirement[0]) : new ReadOnlyArray<DeviceRequirement>(devices);
        }

        public string name { get; }
        public string bindingGroup { get; set; }
        public ReadOnlyArray<DeviceRequirement> deviceRequirements { get; }

        /// <summary>
        /// Names and binding groups are compared without regard to case, and deviceRequirements are
        /// ignored, so schemes that differ only in their devices count as equal in this stub;
        /// Unity's Equals also compares the device requirements.
        /// </summary>
        public bool Equals(InputControlScheme other) => string.Equals(name, other.name, StringComparison.OrdinalIgnoreCase) && string.Equals(bindingGroup, other.bindingGroup, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => obj is InputControlScheme other && Equals(other);

        public override int GetHashCode() => (name ?? string.Empty).ToLowerInvariant().GetHashCode();

        public override string ToString() => name;

        public struct DeviceRequirement
        {
            public string controlPath { get; set; }
            public bool isOptional { get; set; }
            public bool isOR { get; set; }
        }
    }

    /// <summary>A named set of actions; the map holds the bindings, each naming its action.</summary>
    public sealed class InputActionMap : ICloneable, IInputActionCollection2, IDisposable
    {
        internal InputActionAsset m_Asset;
        internal readonly List<InputAction> m_Actions = new List<InputAction>();
        internal readonly List<InputBinding> m_Bindings = new List<InputBinding>();

        public InputActionMap(string name = null)
        {
            this.name = name;
            // The id comes from InputBinding.MakeId of the name, so it is fixed at construction,
            // whereas Unity gives a new map a fresh random Guid.
            id = InputBinding.MakeId(name ?? string.Empty);
        }

        public string name { get; internal set; }
        public Guid id { get; internal set; }
        public InputActionAsset asset => m_Asset;
        public ReadOnlyArray<InputAction> actions => new ReadOnlyArray<InputAction>(m_Actions);
        public ReadOnlyArray<InputControlScheme> controlSchemes => m_Asset != null ? m_Asset.controlSchemes : new ReadOnlyArray<InputControlScheme>(new InputControlScheme[0]);

        /// <summary>True while any of its actions is enabled.</summary>
        public bool enabled
        {
            get
            {
                foreach (InputAction action in m_Actions)
                {
                    if (action.enabled)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public event Action<InputAction.CallbackContext> actionTriggered;

        public InputAction FindAction(string actionNameOrId, bool throwIfNotFound = false)
        {
            if (actionNameOrId == null)
            {
                throw new ArgumentNullException(nameof(actionNameOrId));
            }
            Guid? wantedId = ParseId(actionNameOrId);
            foreach (InputAction action in m_Actions)
            {
                if (string.Equals(action.name, actionNameOrId, StringComparison.OrdinalIgnoreCase) || (wantedId.HasValue && action.id == wantedId.Value))
                {
                    return action;
                }
            }
            if (throwIfNotFound)
            {
                throw new ArgumentException($"No action '{actionNameOrId}' in '{this}'", nameof(actionNameOrId));
            }
            return null;
        }

        public InputAction FindAction(Guid id)
        {
            foreach (InputAction action in m_Actions)
            {
                if (action.id == id)
                {
                    return action;
                }
            }
            return null;
        }

        /// <summary>The index, within its action's bindings, of the first binding the mask matches.</summary>
        public int FindBinding(InputBinding mask, out InputAction action)
        {
            foreach (InputAction candidate in m_Actions)
            {
                var own = candidate.bindings;
                for (int i = 0; i < own.Count; i++)
                {
                    if (mask.Matches(own[i]))
                    {
                        action = candidate;
                        return i;
                    }
                }
            }
            action = null;
            return -1;
        }

        public void Enable()
        {
            bool changed = false;
            foreach (InputAction action in m_Actions)
            {
                changed |= !action.enabled;
                action.EnableSilently();
            }
            if (changed)
            {
                InputSystem.NotifyActionChange(this, InputActionChange.ActionMapEnabled);
            }
        }

        public void Disable()
        {
            if (!enabled)
            {
                return;
            }
            foreach (InputAction action in m_Actions)
            {
                action.DisableSilently();
            }
            InputSystem.NotifyActionChange(this, InputActionChange.ActionMapDisabled);
        }

        public void Dispose() => Disable();

        public IEnumerator<InputAction> GetEnumerator() => m_Actions.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public InputActionMap Clone()
        {
            InputActionMap[] maps = FromJson(ToJson());
            return maps[0];
        }

        object ICloneable.Clone() => Clone();

        /// <summary>The map as {"maps":[...]} JSON.</summary>
        public string ToJson() => InputActionJson.WriteMaps(new[] { this });

        public static InputActionMap[] FromJson(string json) => InputActionJson.ReadMaps(json).ToArray();

        public override string ToString()
        {
            string mapName = string.IsNullOrEmpty(name) ? "<Unnamed Map>" : name;
            return m_Asset != null ? m_Asset.name + ":" + mapName : mapName;
        }

        // ---- Internals shared with actions, the asset and the JSON reader ----

        internal static Guid? ParseId(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            return Guid.TryParse(text.Trim('{', '}'), out Guid id) ? id : (Guid?)null;
        }

        internal void RaiseActionTriggered(InputAction.CallbackContext context) => actionTriggered?.Invoke(context);

        internal void AddActionInternal(InputAction action)
        {
            action.m_ActionMap = this;
            m_Actions.Add(action);
        }

        /// <summary>Adds a binding, giving it a stable id from map/action/index when it has none.</summary>
        internal int AddBindingInternal(InputBinding binding)
        {
            if (binding.id == Guid.Empty)
            {
                binding.id = InputBinding.MakeId($"{name}/{binding.action}/{m_Bindings.Count}");
            }
            m_Bindings.Add(binding);
            return m_Bindings.Count - 1;
        }

        private bool BelongsTo(InputBinding binding, InputAction action)
        {
            if (action.m_Singleton)
            {
                return true;
            }
            if (string.IsNullOrEmpty(binding.action))
            {
                return false;
            }
            if (string.Equals(binding.action, action.name, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            Guid? bindingActionId = ParseId(binding.action);
            return bindingActionId.HasValue && bindingActionId.Value == action.id;
        }

        internal InputBinding[] BindingsOf(InputAction action)
        {
            var result = new List<InputBinding>();
            foreach (InputBinding binding in m_Bindings)
            {
                if (BelongsTo(binding, action))
                {
                    result.Add(binding);
                }
            }
            return result.ToArray();
        }

        /// <summary>The index in this map of the action's binding number <paramref name="bindingIndex"/>.</summary>
        internal int MapBindingIndex(InputAction action, int bindingIndex)
        {
            int seen = 0;
            for (int i = 0; i < m_Bindings.Count; i++)
            {
                if (BelongsTo(m_Bindings[i], action))
                {
                    if (seen == bindingIndex)
                    {
                        return i;
                    }
                    seen++;
                }
            }
            throw new ArgumentOutOfRangeException(nameof(bindingIndex), $"Binding index {bindingIndex} is out of range for action '{action}' with {seen} bindings");
        }

        internal void ChangeBinding(int mapIndex, Func<InputBinding, InputBinding> change)
        {
            m_Bindings[mapIndex] = change(m_Bindings[mapIndex]);
        }
    }
}
