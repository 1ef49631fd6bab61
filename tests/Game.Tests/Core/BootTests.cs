/*
 * Covers start-up and DelayedActionController. Booting on fresh data must reach the main menu with
 * slot 0, no valid session and the Struggler class. The controller must keep only its first
 * instance, run queued awake and start callbacks once, fire a delayed action once after its delay,
 * restart the timer when the same owner starts the action again, and drop actions of a stopped
 * owner.
 */
using SceneLogic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Core
{
    public class BootTests : GameTest
    {
        [Fact]
        public void GlobalAwakeOnFreshDataOpensTheMainMenuWithSlotZeroAndTheStartingClass()
        {
            // Scenes are registered before FirstScene loads the first one.
            Boot.RegisterScenes();
            Boot.FirstScene();

            Assert.True(Host.StepUntil(() => MainMenuLoadWrapper.ContentActive));
            Assert.Equal(0, Global.SessionSaveSlotIndex);
            Assert.False(Global.SessionProgressData.IsValid);
            Assert.Equal(PlayerClassData.PlayerClassType.Struggler, Global.PlayerClass.MyType);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            AssertNoExceptions();
        }

        [Fact]
        public void SingletonFirstInstanceWinsAndItsAwakeAndStartCallbacksRunOnce()
        {
            int awakes = 0, starts = 0, fired = 0;
            DelayedActionController.DoAfterAwake(() => awakes++);
            DelayedActionController.DoAfterStart(() => starts++);

            // The callbacks were queued before any controller existed. The duplicate must be
            // refused with the singleton warning, and each callback must still run exactly once.
            Host.Build("First", go => go.AddComponent<DelayedActionController>());
            Host.Build("Duplicate", go => go.AddComponent<DelayedActionController>());
            Engine.Run(2);
            // Even a zero delay needs frames, which the second Run provides.
            DelayedActionController.StartAction(() => fired++, 0f, this);
            Engine.Run(2);

            Assert.Equal(1, awakes);
            Assert.Equal(1, starts);
            Assert.Equal(1, fired);
            Assert.Contains(Debug.Lines, line => line.Contains("Already an instance of singleton"));
        }

        [Fact]
        public void DelayedActionRunsOnceAfterItsScaledDelayAndARestartByTheSameOwnerRestartsIt()
        {
            Host.Build("DelayedActionController", go => go.AddComponent<DelayedActionController>());
            int fired = 0;
            void Action() => fired++;

            // Each Run(20, 0.02f) covers 0.4 s, under the 0.5 s delay. The restart at 0.4 s resets
            // the timer, so nothing fires by 0.8 s. The next 10 frames bring the restarted timer
            // to 0.6 s, where it fires. The last 10 frames check that it fires only once.
            DelayedActionController.StartAction(Action, 0.5f, this);
            Engine.Run(20, 0.02f);
            DelayedActionController.StartAction(Action, 0.5f, this);
            Engine.Run(20, 0.02f);
            Assert.Equal(0, fired);
            Assert.True(DelayedActionController.HasAction(Action, this));

            Engine.Run(10, 0.02f);
            Engine.Run(10, 0.02f);
            Assert.Equal(1, fired);
            Assert.False(DelayedActionController.HasAction(Action, this));
        }

        [Fact]
        public void StoppedOwnerActionsNeverRun()
        {
            Host.Build("DelayedActionController", go => go.AddComponent<DelayedActionController>());
            int fired = 0;

            DelayedActionController.StartAction(() => fired++, 0.1f, this);
            // Stopping right after starting means 30 frames later nothing has fired.
            DelayedActionController.StopOwnerActions(this);
            Engine.Run(30);

            Assert.Equal(0, fired);
            AssertNoExceptions();
        }
    }
}
