using UnityEngine;
using Xunit;

namespace Tests.Run
{
    public class PursuerTests : GameTest
    {
        [Fact]
        public void ARampUpLightDimsToItsFloorAndComesBackOnlyOnAChangeOfDirection()
        {
            var ramp = Host.Build("Light", go =>
            {
                var light = go.AddComponent<Light>();
                light.intensity = 2f;
                Host.Add<RampUpLight>(go, ("Light", light), ("RampFloor", 0.5f));
            }).GetComponent<RampUpLight>();
            Engine.Run(20);
            Assert.Equal(2f, ramp.Light.intensity);

            ramp.RampUp(false);
            Engine.Run(10);
            ramp.RampUp(false);
            Engine.Run(10);
            Assert.Equal(0.5f, ramp.Light.intensity);

            ramp.RampUp(true);
            Engine.Run(20);
            Assert.Equal(2f, ramp.Light.intensity);
            AssertNoExceptions();
        }
    }
}
