/*
 * Tests the player's camera and hand rig. Each test builds a fresh game, session and player,
 * drives input actions or game calls one Engine frame at a time, then checks transforms, flags and
 * animator states. Look turns one frame of look input into signed yaw and pitch. Ik reads private
 * fields of the scene's PlayerIKController by name. The weapon pose test does its own setup
 * instead of Start, because it has to edit the weapon prefab before the player is built.
 */
using PlayerLogic;
using UnityEngine;
using Xunit;

namespace Tests.Player
{
    public class CameraTests : GameTest
    {
        /// <summary>
        /// Runs three frames after building, so tests start from an updated player, and returns the
        /// camera transform that Look and the asserts share.
        /// </summary>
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
            // The input is held for one step and cleared for the next, so exactly one frame of
            // look delta is applied before the angles are read.
            PlayerRig.Action("Player/Look").SetValue(delta);
            Engine.Step();
            PlayerRig.Action("Player/Look").SetValue(Vector2.zero);
            Engine.Step();
            Vector3 euler = cam.localEulerAngles;
            // DeltaAngle maps Unity's 0 to 360 Euler values into -180 to 180, so an euler.x of 350
            // comes back as a pitch of -10.
            return new Vector2(Mathf.DeltaAngle(0f, euler.y), Mathf.DeltaAngle(0f, euler.x));
        }

        [Fact]
        public void LookInputTurnsTheCamera()
        {
            Transform cam = Start();

            // Upward input of 10 is expected as pitch -10, since a positive Euler x tilts the
            // camera down; the sideways 30 is expected as a yaw of 30.
            Vector2 angles = Look(cam, new Vector2(30f, 10f));

            AssertNoExceptions();
            Assert.Equal(30f, angles.x, 2);
            Assert.Equal(-10f, angles.y, 2);
        }

        /// <summary>
        /// A sensitivity of 5 with input 15,15 expects 15 and -15 degrees, and each reverse flag
        /// negates only its own axis of the 30,10 input. The prefs are written after Start, so
        /// these rows need the camera to read them after the player is built.
        /// </summary>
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

            // The first 50 gives a pitch of -50, inside the limit; the second would reach -100 and
            // is expected to stop at -60.
            Look(cam, new Vector2(0f, 50f));
            Vector2 angles = Look(cam, new Vector2(0f, 50f));

            Assert.Equal(-60f, angles.y, 2);
        }

        [Fact]
        public void DeadPlayerHoldsTheCamera()
        {
            Transform cam = Start();

            // One step lets the death take effect before the usual 30,10 look, which is then
            // expected to leave the yaw at 0.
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
            // The bob moves the camera's parent, not the camera itself, so the parent's local y is
            // the value measured.
            Transform bob = PlayerLogic.Player.PlayerCam.transform.parent;

            PlayerRig.Action("Player/Move").SetValue(new Vector2(0f, 1f));
            Engine.Run(20);
            // Sampled mid-walk, this value is expected between -0.075 and -0.01, and the parent is
            // expected back at 0, to three places, after 120 still frames.
            float walking = bob.localPosition.y;
            PlayerRig.Action("Player/Move").SetValue(Vector2.zero);
            Engine.Run(120);

            Assert.InRange(walking, -0.075f, -0.01f);
            Assert.Equal(0f, bob.localPosition.y, 3);
        }

        /// <summary>
        /// Uses the single PlayerIKController found in the scene and reads the named private field
        /// through Host.Get.
        /// </summary>
        private static T Ik<T>(string field) => Host.Get<T>(Object.FindObjectOfType<PlayerIKController>(), field);

        /// <summary>
        /// A held weapon sits at the equipment root with its mesh in the right hand socket at the
        /// hand reference's pose; one weapon carries the left hand target with the right, a dual
        /// weapon puts its off-hand mesh in the left socket and leaves the left target free.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void HeldWeaponIsPosedInTheHands(bool dual)
        {
            GameRig.Global();
            GameRig.Session();
            WeaponPickUp prefab = PlayerRig.WeaponPrefab("Twinblades");
            // A known offset on the main hand reference, which the held mesh must copy as its
            // local position in the right hand socket.
            prefab.WeaponContentMainHand.HandReference.localPosition = new Vector3(0.1f, 0.2f, 0.3f);
            if (dual)
            {
                prefab.WeaponContentOffHand.HandReference = Host.Child(prefab.gameObject, "OffHandReference").transform;
                prefab.WeaponContentOffHand.WeaponTransform = Host.Child(prefab.gameObject, "OffMesh").transform;
            }
            // Set before PlayerRig.Build so the player starts out holding this edited prefab.
            Global.PlayerClass.StartingWeapon = prefab;
            PlayerRig.Build();
            Engine.Run(3);

            WeaponPickUp held = PlayerWeaponController.EquippedWeaponContainer.WeaponPickUp;
            Transform mesh = held.WeaponContentMainHand.WeaponTransform;
            Transform leftTarget = Ik<Transform>("leftHandAnimTarget");

            AssertNoExceptions();
            Assert.Same(Ik<Transform>("equipmentRoot"), held.transform.parent);
            Assert.Same(Ik<Transform>("rightHandSocket"), mesh.parent);
            Assert.Equal(new Vector3(0.1f, 0.2f, 0.3f), mesh.localPosition);
            Assert.Same(dual ? Ik<Transform>("rightHandSocket").parent : Ik<Transform>("rightHandAnimTarget"), leftTarget.parent);
            // With no off-hand mesh, the ?. yields null and the comparison is false, which matches
            // the non-dual row.
            Assert.Equal(dual, held.WeaponContentOffHand.WeaponTransform?.parent == Ik<Transform>("leftHandSocket"));
            Assert.True(Ik<Animator>("rigAnimator").GetCurrentAnimatorStateInfo(0).IsName("Weapon Idle"));
        }

        [Fact]
        public void UnarmedReturnsTheLeftHandAndTheRestPose()
        {
            Start();
            Transform leftTarget = Ik<Transform>("leftHandAnimTarget");
            Transform rightTarget = Ik<Transform>("rightHandAnimTarget");
            // Moved off its rest pose so that the reset to zero can be seen.
            rightTarget.localPosition = new Vector3(1f, 1f, 1f);

            PlayerRig.Action("Player/EquipUnarmed").Press();
            Engine.Step();
            PlayerRig.Action("Player/EquipUnarmed").Release();
            Engine.Step();

            AssertNoExceptions();
            Assert.False(PlayerWeaponController.EquippedWeaponContainer.Equipped);
            Assert.Same(rightTarget.parent, leftTarget.parent);
            Assert.Equal(Ik<int>("leftHandSiblingIndex"), leftTarget.GetSiblingIndex());
            Assert.Equal(Vector3.zero, rightTarget.localPosition);
            Assert.True(Ik<Animator>("rigAnimator").GetCurrentAnimatorStateInfo(0).IsName("Unarmed Idle"));
        }

        [Fact]
        public void RoundhouseKickPerkSwapsInItsKickClip()
        {
            Start();
            var kick = new AnimationClip { name = "RoundhouseKick" };
            // The clip goes into the controller's private field before the perk is added, because
            // the refresh is expected to take it from there.
            Host.Set(Object.FindObjectOfType<PlayerIKController>(), "roundhouseKickAnimation", kick);

            Global.SessionProgressData.SpecialPerks.Add(PerkDataEquip.EquipPerkType.RoundhouseKick);
            PlayerLogic.Player.RefreshPerks();
            Engine.Step();

            AssertNoExceptions();
            // The cast throws unless the IK animator runs an AnimatorOverrideController, so this
            // also checks that an override was installed.
            Assert.Same(kick, ((AnimatorOverrideController)Ik<Animator>("ikAnimator").runtimeAnimatorController)["IK_Kick"]);
        }
    }
}
