// Stand-in for Unity's Input System: InputActionSetupExtensions (adding a binding to an action in code).
using System;

namespace UnityEngine.InputSystem
{
    public static class InputActionSetupExtensions
    {
        public static BindingSyntax AddBinding(this InputAction action, string path, string interactions = null, string processors = null, string groups = null)
        {
            InputActionMap map = action.m_ActionMap;
            int mapIndex = map.AddBindingInternal(new InputBinding(path, action.name, groups, processors, interactions));
            return new BindingSyntax(map, mapIndex);
        }

        /// <summary>
        /// In this stub it only holds the map and index; Unity's BindingSyntax also chains setters
        /// such as WithGroup.
        /// </summary>
        public struct BindingSyntax
        {
            private readonly InputActionMap m_Map;
            private readonly int m_MapIndex;

            internal BindingSyntax(InputActionMap map, int mapIndex)
            {
                m_Map = map;
                m_MapIndex = mapIndex;
            }
        }
    }
}
