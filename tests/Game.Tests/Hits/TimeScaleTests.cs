/*
 * Checks the full slow motion cycle: a tenth of normal speed right after SlowMo, then normal scale
 * again within twenty steps.
 */
using UnityEngine;
using Xunit;

namespace Tests.Hits
{
    public class TimeScaleTests : GameTest
    {
        [Fact]
        public void Slow_motion_holds_a_tenth_then_eases_back_to_normal()
        {
            GameRig.Global();
            GameRig.Session();
            PlayerRig.Build();
            Engine.Run(2);

            TimeScaleController.SlowMo(0.1f);
            Engine.Step();
            Assert.True(TimeScaleController.SlowMotion);
            Assert.Equal(0.1f, Time.timeScale, 3);

            // 0.1 s of real time held, 0.1 s eased back.
            Assert.True(Host.StepUntil(() => !TimeScaleController.SlowMotion, 20));
            Engine.Step();
            Assert.Equal(1f, Time.timeScale);
            // The fixed step is restored along with the time scale.
            Assert.Equal(TimeScaleController.NormalFixedDeltaTime, Time.fixedDeltaTime, 4);
            AssertNoExceptions();
        }
    }
}
