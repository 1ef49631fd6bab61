/*
 * Shows the current bindings of one input action for the active control scheme, and starts an
 * interactive rebind when its button is clicked. It refreshes the text on enable and whenever
 * InputMapper reports a binding update or InputManager reports an input type change. It subscribes
 * in Awake and unsubscribes in OnDestroy.
 */
using UnityEngine;
using TMPro;
using UnityEngine.InputSystem;

namespace UI
{
    public class RebindActionUI : MonoBehaviour
    {
        public InputActionReference InputActionReference;
        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI BindingText;

        private void Awake()
        {
            InputMapper.OnBindingUpdated += UpdateBindingText;
            InputManager.OnInputChanged += UpdateBindingText;
        }

        private void OnDestroy()
        {
            InputMapper.OnBindingUpdated -= UpdateBindingText;
            InputManager.OnInputChanged -= UpdateBindingText;
        }

        private void OnEnable()
        {
            UpdateBindingText();
        }
        
        /// <summary>
        /// Adapter that lets the event carrying an InputType reuse the parameterless refresh.
        /// </summary>
        private void UpdateBindingText(InputManager.InputType inputType)
        {
            UpdateBindingText();
        }

        private void UpdateBindingText()
        {
            // The events still fire while the component is disabled, so the refresh is skipped
            // then and redone in OnEnable.
            if (!enabled)
            {
                return;
            }

            BindingText.text = string.Empty;
            
            foreach (InputBinding binding in InputActionReference.action.bindings)
            {
                if (IsActiveControlsBinding(binding.groups))
                {
                    if (string.IsNullOrEmpty(BindingText.text))
                    {
                        BindingText.text = binding.ToDisplayString();
                    }
                    else if (!BindingText.text.Contains(binding.ToDisplayString()))
                    {
                        // Display strings already found in the text are skipped, so a binding
                        // shown twice appears once, and the others are joined with " / ".
                        BindingText.text += $" / {binding.ToDisplayString()}";                        
                    }
                }
            }
        }

        private bool IsActiveControlsBinding(string groups)
        {
            if (InputManager.CurrentInputType == InputManager.InputType.Gamepad)
            {
                // With a gamepad, a binding counts only if its groups mention neither Keyboard nor
                // Mouse; with any other input type it must mention one of them.
                return !groups.Contains("Keyboard") && !groups.Contains("Mouse");
            }

            return groups.Contains("Keyboard") || groups.Contains("Mouse");
        }

        public void ButtonClicked()
        {
            // Clicks are ignored while any rebind is already waiting for input.
            if (InputMapper.AnyBindPending)
            {
                return;
            }
            
            UpdateWaitingText(TitleText.text);
            
            InputMapper.StartRebindActions(this, InputActionReference);
        }

        public void UpdateWaitingText(string text)
        {
            Global.MainPanelManager.BindingsModalWindow.MessageText.text =
                $"Press any input for\n{text.ToUpperInvariant()}";
        }
    }
}
