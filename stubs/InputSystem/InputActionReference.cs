// Stand-in for Unity's Input System: InputActionReference (a ScriptableObject pointing at one action of an asset, or at a loose action).
using System;

namespace UnityEngine.InputSystem
{
    /// <summary>A reference to an action, as scenes and prefabs hold them.</summary>
    public class InputActionReference : ScriptableObject
    {
        [SerializeField] private InputActionAsset m_Asset;
        [SerializeField] private string m_ActionId;
        private InputAction m_Action;

        public InputAction action
        {
            get
            {
                if (m_Action == null && m_Asset != null && Guid.TryParse(m_ActionId, out Guid id))
                {
                    m_Action = m_Asset.FindAction(id);
                }
                return m_Action;
            }
        }

        public void Set(InputAction action)
        {
            if (action == null)
            {
                m_Asset = null;
                m_ActionId = null;
                m_Action = null;
                return;
            }
            // An action outside any asset is kept here with a null asset, unlike Unity's Input
            // System, whose Set throws InvalidOperationException when the action has no map or
            // asset.
            m_Asset = action.actionMap?.asset;
            m_ActionId = action.id.ToString();
            m_Action = action;
            name = action.ToString();
        }

        public static InputActionReference Create(InputAction action)
        {
            if (action == null)
            {
                return null;
            }
            var reference = CreateInstance<InputActionReference>();
            reference.Set(action);
            return reference;
        }

        public static implicit operator InputAction(InputActionReference reference) => reference?.action;

        public override string ToString() => action != null ? action.ToString() : base.ToString();
    }
}
