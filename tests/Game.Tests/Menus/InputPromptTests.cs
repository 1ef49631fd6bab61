/*
 * Checks that the HUD button prompt and the controls-menu rebind entry follow both the Swing
 * action's current binding and the active device, and that a rebind is stored and read back on the
 * next start. BuildControls boots the globals and then builds a panel manager holding the bindings
 * modal and a rebind entry, plus a prompt. The prompt and the entry share one InputActionReference
 * to Swing. A rebind is driven by completing the entries in Rebind.Pending with a control path.
 * Persistence is checked by saving PlayerPrefs, restarting the host on the same data folder and
 * booting the globals again.
 */
using Michsky.UI.Dark;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using Rebind = UnityEngine.InputSystem.InputActionRebindingExtensions.RebindingOperation;

namespace Tests.Menus
{
    public class InputPromptTests : GameTest
    {
        /// <summary>
        /// Three distinct sprites let Assert.Same show which one the prompt picked: the fat button
        /// for the mouse default, the key for a keyboard key and the trigger for the gamepad.
        /// </summary>
        private readonly Sprite rightTrigger = MenuRig.Sprite("RightTrigger");
        private readonly Sprite fat = MenuRig.Sprite("Fat");
        private readonly Sprite key = MenuRig.Sprite("Key");
        private ButtonPrompt prompt;
        private RebindActionUI rebind;
        private ModalWindowManager bindingsWindow;

        /// <summary>
        /// Looked up on every access, so after a host restart it reads the freshly loaded action.
        /// </summary>
        private static InputAction Swing => Global.GameInput.FindAction("Player/Swing");

        /// <summary>The controls tab (a rebind entry for Swing, the bindings window) and a Swing prompt on the HUD.</summary>
        private void BuildControls()
        {
            GameRig.Global();
            Engine.Step();
            var swing = InputActionReference.Create(Swing);
            Host.Build("MainPanelManager", go =>
            {
                bindingsWindow = Host.Add<ModalWindowManager>(MenuRig.Empty(go, "BindingsModal"), ("MessageText", MenuRig.Text(go, "Message")));
                Host.Add<MainPanelManager>(go, ("BindingsModalWindow", bindingsWindow));
                GameObject entry = MenuRig.Empty(go, "SwingEntry");
                rebind = Host.Add<RebindActionUI>(entry, ("InputActionReference", swing), ("TitleText", MenuRig.Text(entry, "Title")), ("BindingText", MenuRig.Text(entry, "Binding")));
                // The entry's title is Swing; the waiting message in the rebind test shows it in
                // upper case as SWING.
                rebind.TitleText.text = "Swing";
            });
            prompt = Host.Build("SwingPrompt", go => Host.Add<ButtonPrompt>(go,
                ("promptImage", MenuRig.Image(go, "Image")),
                ("promptBackground", MenuRig.Image(go, "Background")),
                ("promptText", MenuRig.Text(go, "Text")),
                ("inputActionReference", swing),
                ("pcButtons", new PCButtons { Key = key, FatButton = fat }),
                ("xboxButtons", new XboxButtons { RightTrigger = rightTrigger }))).GetComponent<ButtonPrompt>();
            // One step lets the new prompt and entry initialize and show the current binding.
            Engine.Step();
        }

        /// <summary>
        /// Reads the prompt's private serialized fields back by name through Host.Get.
        /// </summary>
        private TextMeshProUGUI PromptText => Host.Get<TextMeshProUGUI>(prompt, "promptText");
        private Image PromptImage => Host.Get<Image>(prompt, "promptImage");

        [Fact]
        public void RebindingShowsTheWaitingTextStoresTheNewKeyUpdatesPromptsAndIsLoadedOnTheNextStart()
        {
            BuildControls();
            // The default binding is the left mouse button, shown as LMB on the fat-button sprite.
            Assert.Equal("LMB", PromptText.text);
            Assert.Same(fat, PromptImage.sprite);
            Assert.Equal("LMB", rebind.BindingText.text);

            rebind.ButtonClicked();
            // Clicking the entry starts a rebind for the current device, keyboard and mouse, and
            // the modal shows the waiting text.
            Assert.True(InputMapper.AnyBindPending);
            Assert.Equal("Press any input for\nSWING (KEYBOARD / MOUSE)", bindingsWindow.MessageText.text);

            // Completing the single pending operation with the K key path ends the bind; one step
            // lets the prompt and the entry refresh.
            Rebind.Pending[0].Complete("<Keyboard>/k");
            Engine.Step();

            Assert.False(InputMapper.AnyBindPending);
            Assert.Equal("<Keyboard>/k", Swing.bindings[0].effectivePath);
            Assert.Equal("K", PromptText.text);
            Assert.Same(key, PromptImage.sprite);
            Assert.Equal("K", rebind.BindingText.text);
            // The action must be enabled again once the rebind has finished.
            Assert.True(Swing.enabled);

            // Saving and then restarting on the same data folder shows that the K override comes
            // back from PlayerPrefs at boot.
            PlayerPrefs.Save();
            Host.Begin(DataFolder);
            GameRig.Global();
            Assert.Equal("<Keyboard>/k", Swing.bindings[0].effectivePath);
            AssertNoExceptions();
        }

        [Fact]
        public void PromptAndRebindEntryFollowTheGamepadAndRebindItsBinding()
        {
            BuildControls();

            // A press on the gamepad trigger switches the current input type, so the prompt and
            // the entry now show the gamepad binding, index 1.
            Swing.Press("<Gamepad>/rightTrigger");
            Engine.Step();
            Swing.Release();

            Assert.Equal(InputManager.InputType.Gamepad, InputManager.CurrentInputType);
            Assert.Same(rightTrigger, PromptImage.sprite);
            // On gamepad the prompt's text is made transparent while the trigger sprite is shown.
            Assert.Equal(Color.clear, PromptText.color);
            Assert.Equal("RT", rebind.BindingText.text);

            rebind.ButtonClicked();
            Assert.EndsWith("(GAMEPAD)", bindingsWindow.MessageText.text);
            // A keyboard path offered during a gamepad rebind leaves the bind pending. Only the
            // gamepad path completes it, and binding 0 (the mouse) is unchanged.
            Rebind.Pending[0].Complete("<Keyboard>/k");
            Assert.True(InputMapper.AnyBindPending);
            Rebind.Pending[0].Complete("<Gamepad>/buttonNorth");

            Assert.Equal("<Mouse>/leftButton", Swing.bindings[0].effectivePath);
            Assert.Equal("<Gamepad>/buttonNorth", Swing.bindings[1].effectivePath);
            Assert.Equal("Y", PromptText.text);
            AssertNoExceptions();
        }

        [Fact]
        public void EscapeCancelsARebindAndResetRestoresTheDefaults()
        {
            BuildControls();
            rebind.ButtonClicked();
            // A second click while a rebind is pending does not queue another one: there is
            // exactly one operation.
            rebind.ButtonClicked();
            Assert.Single(Rebind.Pending);

            // Escape cancels the rebind: the binding keeps its default and no bindings key is
            // written to PlayerPrefs.
            Rebind.Pending[0].Complete("<Keyboard>/escape");
            Assert.False(InputMapper.AnyBindPending);
            Assert.Equal("<Mouse>/leftButton", Swing.bindings[0].effectivePath);
            Assert.False(PlayerPrefs.HasKey(InputMapper.BindingsKey));

            rebind.ButtonClicked();
            Rebind.Pending[0].Complete("<Keyboard>/k");
            // A reset button built on the spot clears the K override made just before and brings
            // the LMB texts back.
            Host.Build("ResetBindings", go => go.AddComponent<ResetBindingsButton>()).GetComponent<ResetBindingsButton>().ButtonClicked();

            Assert.Equal("<Mouse>/leftButton", Swing.bindings[0].effectivePath);
            Assert.False(PlayerPrefs.HasKey(InputMapper.BindingsKey));
            Assert.Equal("LMB", PromptText.text);
            Assert.Equal("LMB", rebind.BindingText.text);
            AssertNoExceptions();
        }
    }
}
