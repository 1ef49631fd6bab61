// Stand-in for Unity's Input System: binding overrides (apply, remove, save and load as JSON), binding display strings and interactive rebinding, completed by the host with a path.
using System;
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine.InputSystem.Utilities;

namespace UnityEngine.InputSystem
{
    public static class InputActionRebindingExtensions
    {
        // ---- Finding bindings ----

        public static int GetBindingIndex(this InputAction action, InputBinding bindingMask)
        {
            var bindings = action.bindings;
            for (int i = 0; i < bindings.Count; i++)
            {
                if (bindingMask.Matches(bindings[i]))
                {
                    return i;
                }
            }
            return -1;
        }

        // ---- Overrides ----

        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, string path)
        {
            action.ApplyBindingOverride(bindingIndex, new InputBinding { overridePath = path });
        }

        /// <summary>Sets the override path, interactions and processors of one binding from <paramref name="bindingOverride"/>.</summary>
        public static void ApplyBindingOverride(this InputAction action, int bindingIndex, InputBinding bindingOverride)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            InputActionMap map = action.m_ActionMap;
            int mapIndex = map.MapBindingIndex(action, bindingIndex);
            map.ChangeBinding(mapIndex, binding =>
            {
                binding.overridePath = bindingOverride.overridePath;
                binding.overrideInteractions = bindingOverride.overrideInteractions;
                binding.overrideProcessors = bindingOverride.overrideProcessors;
                return binding;
            });
            NotifyBindingsChanged(action);
        }

        public static void RemoveAllBindingOverrides(this InputAction action)
        {
            InputActionMap map = action.m_ActionMap;
            int count = action.bindings.Count;
            for (int i = 0; i < count; i++)
            {
                map.ChangeBinding(map.MapBindingIndex(action, i), binding =>
                {
                    binding.overridePath = null;
                    binding.overrideInteractions = null;
                    binding.overrideProcessors = null;
                    return binding;
                });
            }
            NotifyBindingsChanged(action);
        }

        public static void RemoveAllBindingOverrides(this IInputActionCollection2 actions)
        {
            foreach (InputAction action in actions)
            {
                action.RemoveAllBindingOverrides();
            }
        }

        /// <summary>The overrides as {"bindings":[{"action":"Map/Action","id":...,"path":...,"interactions":...,"processors":...}]}.</summary>
        public static string SaveBindingOverridesAsJson(this IInputActionCollection2 actions)
        {
            var list = new List<InputAction>();
            foreach (InputAction action in actions)
            {
                list.Add(action);
            }
            return SaveOverrides(list);
        }

        private static string SaveOverrides(IEnumerable<InputAction> actions)
        {
            return InputActionJson.Write(writer =>
            {
                writer.WriteStartObject();
                writer.WriteStartArray("bindings");
                foreach (InputAction action in actions)
                {
                    foreach (InputBinding binding in action.bindings)
                    {
                        if (!binding.hasOverrides)
                        {
                            continue;
                        }
                        writer.WriteStartObject();
                        writer.WriteString("action", action.ToString());
                        writer.WriteString("id", binding.id.ToString());
                        writer.WriteString("path", binding.overridePath ?? string.Empty);
                        writer.WriteString("interactions", binding.overrideInteractions ?? string.Empty);
                        writer.WriteString("processors", binding.overrideProcessors ?? string.Empty);
                        writer.WriteEndObject();
                    }
                }
                writer.WriteEndArray();
                writer.WriteEndObject();
            }, false);
        }

        /// <summary>Applies overrides saved by SaveBindingOverridesAsJson, finding each binding by its id.</summary>
        public static void LoadBindingOverridesFromJson(this IInputActionCollection2 actions, string json, bool removeExisting = true)
        {
            var list = new List<InputAction>();
            foreach (InputAction action in actions)
            {
                list.Add(action);
            }
            LoadOverrides(list, json, removeExisting);
        }

        private static void LoadOverrides(IReadOnlyList<InputAction> actions, string json, bool removeExisting)
        {
            if (string.IsNullOrEmpty(json))
            {
                throw new ArgumentNullException(nameof(json));
            }
            if (removeExisting)
            {
                foreach (InputAction action in actions)
                {
                    action.RemoveAllBindingOverrides();
                }
            }
            using JsonDocument document = InputActionJson.Parse(json);
            if (!document.RootElement.TryGetProperty("bindings", out JsonElement entries) || entries.ValueKind != JsonValueKind.Array)
            {
                return;
            }
            foreach (JsonElement entry in entries.EnumerateArray())
            {
                string idText = InputActionJson.Str(entry, "id");
                Guid? id = InputActionMap.ParseId(idText);
                bool applied = false;
                if (id.HasValue)
                {
                    foreach (InputAction action in actions)
                    {
                        int index = action.GetBindingIndex(new InputBinding { id = id.Value });
                        if (index >= 0)
                        {
                            action.ApplyBindingOverride(index, new InputBinding
                            {
                                overridePath = InputActionJson.Str(entry, "path"),
                                overrideInteractions = NullIfEmpty(InputActionJson.Str(entry, "interactions")),
                                overrideProcessors = NullIfEmpty(InputActionJson.Str(entry, "processors")),
                            });
                            applied = true;
                            break;
                        }
                    }
                }
                if (!applied)
                {
                    Debug.LogWarning($"Could not override binding as no existing binding was found with the id: {idText}");
                }
            }
        }

        private static string NullIfEmpty(string text) => string.IsNullOrEmpty(text) ? null : text;

        private static void NotifyBindingsChanged(InputAction action)
        {
            InputSystem.NotifyActionChange((object)action.actionMap?.asset ?? (object)action.actionMap ?? action, InputActionChange.BoundControlsChanged);
        }

        // ---- Interactive rebinding ----

        /// <summary>Starts setting up a rebind of one binding (or of the action's first matching binding when -1); the action must be disabled.</summary>
        public static RebindingOperation PerformInteractiveRebinding(this InputAction action, int bindingIndex = -1)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }
            var rebind = new RebindingOperation()
                .WithAction(action)
                .OnMatchWaitForAnother(0.05f)
                .WithControlsExcluding("<Pointer>/delta")
                .WithControlsExcluding("<Pointer>/position")
                .WithControlsExcluding("<Touchscreen>/touch*/position")
                .WithControlsExcluding("<Touchscreen>/touch*/delta")
                .WithControlsExcluding("<Mouse>/clickCount")
                .WithMatchingEventsBeingSuppressed();
            if (bindingIndex >= 0)
            {
                var bindings = action.bindings;
                if (bindingIndex >= bindings.Count)
                {
                    throw new ArgumentOutOfRangeException(nameof(bindingIndex), $"Binding index {bindingIndex} is out of range for action '{action}' with {bindings.Count} bindings");
                }
                if (bindings[bindingIndex].isComposite)
                {
                    throw new InvalidOperationException($"Cannot perform rebinding on composite binding '{bindings[bindingIndex]}' of '{action}'");
                }
                rebind.WithTargetBinding(bindingIndex);
            }
            if (rebind.expectedControlType != "Button")
            {
                rebind.WithCancelingThrough("<Keyboard>/escape");
            }
            return rebind;
        }

        /// <summary>
        /// An interactive rebind. The stand-in has no device events: once started it waits in
        /// <see cref="Pending"/> until the host calls <see cref="Complete(string)"/> with the path
        /// the player "pressed", or <see cref="Cancel"/>.
        /// </summary>
        public sealed class RebindingOperation : IDisposable
        {
            private static readonly List<RebindingOperation> s_Pending = new List<RebindingOperation>();

            private readonly List<string> m_IncludePaths = new List<string>();
            private readonly List<string> m_ExcludePaths = new List<string>();
            private readonly List<string> m_CancelPaths = new List<string>();
            private readonly List<InputControl> m_Candidates = new List<InputControl>();
            private readonly List<float> m_Scores = new List<float>();
            private readonly List<float> m_Magnitudes = new List<float>();
            private Action<RebindingOperation> m_OnComplete;
            private Action<RebindingOperation> m_OnCancel;
            private Action<RebindingOperation> m_OnPotentialMatch;
            private Func<InputControl, string> m_OnGeneratePath;
            private Action<RebindingOperation, string> m_OnApplyBinding;
            private bool m_AddNewBinding;
            private string m_AddNewBindingGroup;

            /// <summary>Stand-in only: the operations started and not yet completed, canceled or disposed.</summary>
            public static IReadOnlyList<RebindingOperation> Pending => s_Pending;

            public InputAction action { get; private set; }
            public InputBinding? bindingMask { get; private set; }
            public string expectedControlType { get; private set; }
            public InputControl selectedControl { get; private set; }
            public bool started { get; private set; }
            public bool completed { get; private set; }
            public bool canceled { get; private set; }
            public double startTime { get; private set; }
            public float matchWaitTime { get; private set; }
            public bool suppressMatchingEvents { get; private set; }

            /// <summary>Stand-in only: the binding index the rebind targets (-1: found through the binding mask).</summary>
            public int targetBindingIndex { get; private set; } = -1;

            /// <summary>Stand-in only: the path applied when the operation completed.</summary>
            public string completedPath { get; private set; }

            public RebindingOperation WithAction(InputAction action)
            {
                ThrowIfRebindInProgress();
                if (action == null)
                {
                    throw new ArgumentNullException(nameof(action));
                }
                if (action.enabled)
                {
                    throw new InvalidOperationException($"Cannot rebind action '{action}' while it is enabled");
                }
                this.action = action;
                if (string.IsNullOrEmpty(expectedControlType))
                {
                    if (!string.IsNullOrEmpty(action.expectedControlType))
                    {
                        expectedControlType = action.expectedControlType;
                    }
                    else if (action.type == InputActionType.Button)
                    {
                        expectedControlType = "Button";
                    }
                }
                return this;
            }

            public RebindingOperation WithTargetBinding(int bindingIndex)
            {
                if (bindingIndex < 0)
                {
                    throw new ArgumentOutOfRangeException(nameof(bindingIndex));
                }
                targetBindingIndex = bindingIndex;
                // For any part of a composite this stub sets the expected type to Button, whereas
                // Unity asks the composite which control layout that part expects.
                if (action != null && bindingIndex < action.bindings.Count && action.bindings[bindingIndex].isPartOfComposite)
                {
                    // Parts of composites are buttons except for axis composites' sticks, which the game doesn't rebind.
                    expectedControlType = "Button";
                }
                return this;
            }

            public RebindingOperation WithControlsExcluding(string path)
            {
                m_ExcludePaths.Add(path);
                return this;
            }

            public RebindingOperation WithCancelingThrough(string binding)
            {
                m_CancelPaths.Add(binding);
                return this;
            }

            public RebindingOperation WithMatchingEventsBeingSuppressed(bool value = true)
            {
                // This stub only records the flag because it receives no input events; Unity keeps
                // input events that match the rebind from reaching the rest of the system while
                // the rebind runs.
                suppressMatchingEvents = value;
                return this;
            }

            public RebindingOperation OnComplete(Action<RebindingOperation> callback)
            {
                m_OnComplete = callback;
                return this;
            }

            public RebindingOperation OnCancel(Action<RebindingOperation> callback)
            {
                m_OnCancel = callback;
                return this;
            }

            public RebindingOperation OnMatchWaitForAnother(float seconds)
            {
                // This stub only stores the wait, and Complete finishes at once. Unity keeps
                // listening for this many seconds after a match in case a better candidate comes
                // in.
                matchWaitTime = seconds;
                return this;
            }

            /// <summary>Starts waiting for input; the stand-in lists the operation in <see cref="Pending"/>.</summary>
            public RebindingOperation Start()
            {
                if (started)
                {
                    return this;
                }
                if (action != null && action.bindings.Count == 0 && !m_AddNewBinding)
                {
                    throw new InvalidOperationException($"Action '{action}' must have at least one binding in order to be able to perform rebinding");
                }
                if (action == null && m_OnApplyBinding == null)
                {
                    throw new InvalidOperationException("Must either have an action (call WithAction()) to apply binding to or have a custom callback to apply the binding (call OnApplyBinding())");
                }
                started = true;
                completed = false;
                canceled = false;
                selectedControl = null;
                completedPath = null;
                m_Candidates.Clear();
                m_Scores.Clear();
                m_Magnitudes.Clear();
                startTime = Time.realtimeSinceStartup;
                if (!s_Pending.Contains(this))
                {
                    s_Pending.Add(this);
                }
                return this;
            }

            public void Cancel()
            {
                if (!started)
                {
                    return;
                }
                started = false;
                canceled = true;
                s_Pending.Remove(this);
                m_OnCancel?.Invoke(this);
            }

            /// <summary>
            /// Stand-in only: the player actuated the control at <paramref name="path"/> (e.g. "&lt;Keyboard&gt;/k").
            /// A canceling path cancels; an excluded path (or one outside WithControlsHavingToMatchPath) is ignored;
            /// with OnPotentialMatch the control becomes a candidate and that callback decides; otherwise
            /// the override is applied to the target binding and OnComplete fires.
            /// </summary>
            public void Complete(string path)
            {
                if (!started)
                {
                    throw new InvalidOperationException("The rebinding operation has not been started");
                }
                path = Normalise(path);
                foreach (string cancel in m_CancelPaths)
                {
                    if (InputControlPath.MatchesPrefix(cancel, path))
                    {
                        Cancel();
                        return;
                    }
                }
                foreach (string exclude in m_ExcludePaths)
                {
                    if (InputControlPath.MatchesPrefix(exclude, path))
                    {
                        return;
                    }
                }
                if (m_IncludePaths.Count > 0 && !m_IncludePaths.Exists(include => InputControlPath.MatchesPrefix(include, path)))
                {
                    return;
                }
                InputControl control = InputSystem.ResolveControl(path, false);
                if (m_OnPotentialMatch != null && control != null)
                {
                    // In this stub every candidate gets a fixed score and magnitude of 1, whereas
                    // Unity computes both from how the control was actuated.
                    AddCandidate(control, 1f, 1f);
                    m_OnPotentialMatch(this);
                    return;
                }
                selectedControl = control;
                Finish(GeneratePath(control, path));
            }

            public void AddCandidate(InputControl control, float score, float magnitude = -1)
            {
                if (control == null)
                {
                    throw new ArgumentNullException(nameof(control));
                }
                int index = m_Candidates.IndexOf(control);
                if (index >= 0)
                {
                    m_Scores[index] = score;
                    m_Magnitudes[index] = magnitude;
                    return;
                }
                m_Candidates.Add(control);
                m_Scores.Add(score);
                m_Magnitudes.Add(magnitude);
            }

            /// <summary>Clears the configuration so the operation can be set up again.</summary>
            public RebindingOperation Reset()
            {
                Cancel();
                action = null;
                bindingMask = null;
                expectedControlType = null;
                targetBindingIndex = -1;
                m_IncludePaths.Clear();
                m_ExcludePaths.Clear();
                m_CancelPaths.Clear();
                m_OnComplete = null;
                m_OnCancel = null;
                m_OnPotentialMatch = null;
                m_OnGeneratePath = null;
                m_OnApplyBinding = null;
                m_AddNewBinding = false;
                canceled = false;
                completed = false;
                return this;
            }

            public void Dispose()
            {
                s_Pending.Remove(this);
                started = false;
                m_Candidates.Clear();
            }

            public override string ToString() => action != null ? $"Rebind '{action}'" : base.ToString();

            internal static void ResetStatics()
            {
                s_Pending.Clear();
            }

            private void ThrowIfRebindInProgress()
            {
                if (started)
                {
                    throw new InvalidOperationException("Cannot reconfigure rebinding while operation is in progress");
                }
            }

            private static string Normalise(string path)
            {
                if (string.IsNullOrEmpty(path) || path.StartsWith("<") || path.StartsWith("*"))
                {
                    return path;
                }
                // "/Keyboard/k" -> "<Keyboard>/k", as Unity generalises a selected control's path.
                InputControlPath.Split(path, out string layout, out string controlPath);
                return "<" + layout + ">/" + controlPath;
            }

            private string GeneratePath(InputControl control, string given)
            {
                if (m_OnGeneratePath != null && control != null)
                {
                    string generated = m_OnGeneratePath(control);
                    if (!string.IsNullOrEmpty(generated))
                    {
                        return generated;
                    }
                }
                return given ?? control?.bindingPath;
            }

            private void Finish(string path)
            {
                completedPath = path;
                if (m_OnApplyBinding != null)
                {
                    m_OnApplyBinding(this, path);
                }
                else if (action != null)
                {
                    if (m_AddNewBinding)
                    {
                        action.AddBinding(path, groups: m_AddNewBindingGroup);
                    }
                    else
                    {
                        int index = targetBindingIndex;
                        if (index < 0)
                        {
                            index = bindingMask.HasValue ? action.GetBindingIndex(bindingMask.Value) : 0;
                        }
                        if (index < 0)
                        {
                            throw new InvalidOperationException($"Cannot find binding matching '{bindingMask}' in '{action}'");
                        }
                        action.ApplyBindingOverride(index, path);
                    }
                }
                started = false;
                completed = true;
                s_Pending.Remove(this);
                m_OnComplete?.Invoke(this);
            }
        }
    }
}
