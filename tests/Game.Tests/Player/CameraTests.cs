using PlayerLogic;
using UnityEngine;
using Xunit;

namespace Tests.Player
{
    public class CameraTests : GameTest
    {
        private static Transform Start()
        {
            GameRig.Global();
            GameRig.Session();
            PlayerRig.Build();
            Engine.Run(3);
            return PlayerLogic.Player.PlayerCam.transform;
        }

        /// <summary>Moves the look input for one frame; returns the camera's yaw and pitch.</summary>
        private static Vector2 Look(Transform cam, Vector2 delta)
        {
            PlayerRig.Action("Player/Look").SetValue(delta);
            Engine.Step();
            PlayerRig.Action("Player/Look").SetValue(Vector2.zero);
            Engine.Step();
            Vector3 euler = cam.localEulerAngles;
            return new Vector2(Mathf.DeltaAngle(0f, euler.y), Mathf.DeltaAngle(0f, euler.x));
        }

        [Fact]
        public void LookInputTurnsTheCamera()
        {
            Transform cam = Start();

            Vector2 angles = Look(cam, new Vector2(30f, 10f));

            AssertNoExceptions();
            Assert.Equal(30f, angles.x, 2);
            Assert.Equal(-10f, angles.y, 2);
        }

        [Theory]
        [InlineData(5f, null, null, 15f, -15f)]
        [InlineData(null, "true", "false", -30f, -10f)]
        [InlineData(null, "false", "true", 30f, 10f)]
        public void SensitivityAndInversionFromPlayerPrefs(float? sensitivity, string reverseX, string reverseY, float yaw, float pitch)
        {
            Transform cam = Start();
            if (sensitivity.HasValue) PlayerPrefs.SetFloat("LookSensitivity", sensitivity.Value);
            if (reverseX != null) PlayerPrefs.SetString("Reverse Mouse X", reverseX);
            if (reverseY != null) PlayerPrefs.SetString("Reverse Mouse Y", reverseY);

            Vector2 angles = Look(cam, sensitivity.HasValue ? new Vector2(15f, 15f) : new Vector2(30f, 10f));

            Assert.Equal(yaw, angles.x, 2);
            Assert.Equal(pitch, angles.y, 2);
        }

        [Fact]
        public void PitchIsClampedAtSixtyDegrees()
        {
            Transform cam = Start();

            Look(cam, new Vector2(0f, 50f));
            Vector2 angles = Look(cam, new Vector2(0f, 50f));

            Assert.Equal(-60f, angles.y, 2);
        }

        [Fact]
        public void DeadPlayerHoldsTheCamera()
        {
            Transform cam = Start();

            PlayerLogic.Player.TakeDamage(new HitDetection.HitData { Damage = 100000, SourceName = "Test" });
            Engine.Step();
            Vector2 angles = Look(cam, new Vector2(30f, 10f));

            Assert.True(PlayerLogic.Player.IsDead);
            Assert.Equal(0f, angles.x, 2);
        }

        [Fact]
        public void HeadBobsWhileWalkingAndSettlesWhenStill()
        {
            Start();
            Transform bob = PlayerLogic.Player.PlayerCam.transform.parent;

            PlayerRig.Action("Player/Move").SetValue(new Vector2(0f, 1f));
            Engine.Run(20);
            float walking = bob.localPosition.y;
            PlayerRig.Action("Player/Move").SetValue(Vector2.zero);
            Engine.Run(120);

            Assert.InRange(walking, -0.075f, -0.01f);
            Assert.Equal(0f, bob.localPosition.y, 3);
        }
    }
}
