/*
 * Checks GameSession's level-key bookkeeping and how input binding overrides are restored from
 * PlayerPrefs at boot and removed by a reset.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace Tests.Core
{
    public class SessionTests : GameTest
    {
        [Fact]
        public void ALevelKeyEnteredOnceIsInLevelsEnteredAndRaisesTheEventOnce()
        {
            GameRig.Global();
            GameRig.Session();
            var key = ScriptableObject.CreateInstance<LevelProgressKey>();
            key.LevelType = LevelProgressKey.AreaLevelType.Dungeon;
            var heard = 0;
            GameSession.EnteredNewLevelEvent += k => heard++;

            // Setting the same key twice must leave it current, listed in LevelsEntered, and raise
            // EnteredNewLevelEvent only once.
            GameSession.SetCurrentLevelProgressKey(key);
            GameSession.SetCurrentLevelProgressKey(key);

            Assert.Same(key, GameSession.CurrentLevelProgressKey);
            Assert.Contains(key, GameSession.LevelsEntered);
            Assert.Equal(1, heard);
        }

        [Fact]
        public void AKeySetWithoutEnteringIsNotCountedAsEntered()
        {
            GameRig.Global();
            GameRig.Session();
            var key = ScriptableObject.CreateInstance<LevelProgressKey>();

            // Passing false sets the key as current without counting it as entered.
            GameSession.SetCurrentLevelProgressKey(key, false);

            Assert.Same(key, GameSession.CurrentLevelProgressKey);
            Assert.DoesNotContain(key, GameSession.LevelsEntered);
        }

        [Fact]
        public void SavedBindingOverridesComeBackAtBootAndResetBindingsClearsThem()
        {
            // Overrides Player/Use's first binding on a separate input asset and stores the JSON
            // under BindingsKey before Global exists, so the boot must be what applies it.
            InputActionAsset saved = Host.GameInput();
            saved.FindAction("Player/Use").ApplyBindingOverride(0, "<Keyboard>/h");
            PlayerPrefs.SetString(InputMapper.BindingsKey, saved.SaveBindingOverridesAsJson());
            PlayerPrefs.Save();

            GameRig.Global();
            Assert.Equal("<Keyboard>/h", Global.GameInput.FindAction("Player/Use").bindings[0].effectivePath);

            // A reset must return the binding to its default and delete the stored key.
            InputMapper.ResetBindings();
            Assert.Equal("<Keyboard>/e", Global.GameInput.FindAction("Player/Use").bindings[0].effectivePath);
            Assert.False(PlayerPrefs.HasKey(InputMapper.BindingsKey));
        }
    }
}
