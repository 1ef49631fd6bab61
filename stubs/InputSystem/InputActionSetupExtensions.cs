// Stand-in for Unity's Input System: InputActionSetupExtensions (building maps, actions and bindings in code, as a host or test does without a .inputactions file).
using System;

namespace UnityEngine.InputSystem
{
    public static class InputActionSetupExtensions
    {
        public static InputActionMap AddActionMap(this InputActionAsset asset, string name)
        {
            if (asset.FindActionMap(name) != null)
            {
                throw new InvalidOperationException($"An action map called '{name}' already exists in the asset");
            }
            var map = new InputActionMap(name);
            asset.AddMapInternal(map);
            return map;
        }

        public static InputAction AddAction(this InputActionMap map, string name, InputActionType type = default, string binding = null, string interactions = null, string processors = null, string groups = null, string expectedControlType = null)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("Action must have name", nameof(name));
            }
            if (map.FindAction(name) != null)
            {
                throw new InvalidOperationException($"Cannot add action with duplicate name '{name}' to set '{map.name}'");
            }
            var action = new InputAction(map, name, type, InputBinding.MakeId($"{map.name}/{name}"))
            {
                expectedControlType = expectedControlType,
                interactions = interactions,
                processors = processors,
            };
            map.AddActionInternal(action);
            if (!string.IsNullOrEmpty(binding))
            {
                action.AddBinding(binding, groups: groups);
            }
            return action;
        }

        public static BindingSyntax AddBinding(this InputAction action, string path, string interactions = null, string processors = null, string groups = null)
        {
            InputActionMap map = action.m_ActionMap;
            int mapIndex = map.AddBindingInternal(new InputBinding(path, action.name, groups, processors, interactions));
            return new BindingSyntax(map, mapIndex);
        }

        public static CompositeSyntax AddCompositeBinding(this InputAction action, string composite, string interactions = null, string processors = null)
        {
            InputActionMap map = action.m_ActionMap;
            var binding = new InputBinding(composite, action.name, null, processors, interactions, composite) { isComposite = true };
            int mapIndex = map.AddBindingInternal(binding);
            return new CompositeSyntax(action, map, mapIndex);
        }

        public struct BindingSyntax
        {
            private readonly InputActionMap m_Map;
            private readonly int m_MapIndex;

            internal BindingSyntax(InputActionMap map, int mapIndex)
            {
                m_Map = map;
                m_MapIndex = mapIndex;
            }

            public InputBinding binding => m_Map.m_Bindings[m_MapIndex];

            public BindingSyntax WithName(string name) => Change(b => { b.name = name; return b; });

            public BindingSyntax WithPath(string path) => Change(b => { b.path = path; return b; });

            public BindingSyntax WithGroup(string group) => Change(b => { b.groups = string.IsNullOrEmpty(b.groups) ? group : b.groups + InputBinding.Separator + group; return b; });

            public BindingSyntax WithGroups(string groups) => WithGroup(groups);

            public BindingSyntax WithInteractions(string interactions) => Change(b => { b.interactions = interactions; return b; });

            public BindingSyntax WithProcessors(string processors) => Change(b => { b.processors = processors; return b; });

            private BindingSyntax Change(Func<InputBinding, InputBinding> change)
            {
                m_Map.ChangeBinding(m_MapIndex, change);
                return this;
            }
        }

        public struct CompositeSyntax
        {
            private readonly InputAction m_Action;
            private readonly InputActionMap m_Map;
            private readonly int m_MapIndex;

            internal CompositeSyntax(InputAction action, InputActionMap map, int mapIndex)
            {
                m_Action = action;
                m_Map = map;
                m_MapIndex = mapIndex;
            }

            public int bindingIndex => m_MapIndex;

            /// <summary>Adds a part ("Up", "Down", ...) bound to a path.</summary>
            public CompositeSyntax With(string name, string binding, string groups = null, string processors = null)
            {
                var part = new InputBinding(binding, m_Action.name, groups, processors, null, name) { isPartOfComposite = true };
                m_Map.AddBindingInternal(part);
                return this;
            }
        }
    }
}
