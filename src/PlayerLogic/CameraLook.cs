/*
 * Turns look input into a yaw and a clamped pitch for this object on each LateUpdate, keeping the
 * running angles in rotationX and rotationY. Each frame it reads the sensitivity and axis-reverse
 * settings from PlayerPrefs and scales gamepad input by frame time. It then applies the angles and
 * reads them back from the transform, so that changes made to the transform elsewhere are picked
 * up. The static entry points act on the singleton Instance and do nothing when there is none.
 */
using UnityEngine;

namespace PlayerLogic
{
    /// <summary>
    /// This is to control the camera looking around.
    /// </summary>
    public class CameraLook: ProtectedSingletonBehavior<CameraLook>
    {
        /// <summary>
        /// Freezing Rigidbody rotation, when a Rigidbody is present, keeps physics from turning the
        /// object against the angles set in LateUpdate.
        /// </summary>
        protected override void ProcessStart() 
        {
            Rigidbody rb = GetComponent<Rigidbody>();

            if (rb) {
                rb.freezeRotation = true;
            }
        }
        
        private float sensitivityX = 2f; //Using regular mouse
        private float sensitivityY = 2f; //Using regular mouse
        
        MultiUserBool stopMovingCamera = new MultiUserBool();
        float rotationX; //rotation
        float rotationY; //rotation
        const float YBounds = 60f;
        const float BaseSensitivity = .2f;

        private void LateUpdate()
        {
            // While stopped, the angles keep following the transform, so looking resumes from the
            // current orientation instead of jumping back.
            if (stopMovingCamera)
            {
                ResetRotationValues();
                return;
            }

            if (PlayerPrefs.HasKey("LookSensitivity"))
            {
                // A stored value of 10 gives 0.2 * 10 = 2 per input unit; with no stored value the
                // factor is 1.
                sensitivityX = BaseSensitivity * PlayerPrefs.GetFloat("LookSensitivity");
                sensitivityY = BaseSensitivity * PlayerPrefs.GetFloat("LookSensitivity");
            }
            else
            {
                sensitivityX = 1f;
                sensitivityY = 1f;
            }

            Vector2 lookVec = InputManager.GetDirection(InputManager.Look);
            float yDelta = lookVec.y * sensitivityX;
            float xDelta = lookVec.x * sensitivityY;

            if (PlayerPrefs.HasKey("Reverse Mouse X"))
            {
                if (PlayerPrefs.GetString("Reverse Mouse X") == "true")
                {
                    xDelta *= -1f;
                }
            }
            
            if (PlayerPrefs.HasKey("Reverse Mouse Y"))
            {
                if (PlayerPrefs.GetString("Reverse Mouse Y") == "true")
                {
                    yDelta *= -1f;
                }
            }
            
            //custom updates to adjust for controllers
            if (InputManager.CurrentInputType == InputManager.InputType.Gamepad)
            {
                // Gamepad input is a held stick value, so it is scaled by frame time: at 60 fps
                // the factor is about 0.0167 * 150 = 2.5.
                xDelta *= Time.deltaTime * 150f;
                yDelta *= Time.deltaTime * 150f;
            }
            
            rotationX += xDelta;
            rotationY += yDelta;
            
            rotationY = ClampAngle(rotationY, -YBounds, YBounds);
            transform.localEulerAngles = new Vector3(-rotationY, rotationX, 0);

            // Reading the angles back from localEulerAngles puts pitch into the 0..360 range, so
            // looking up 30 degrees leaves rotationY at -330; ClampAngle maps that back to 30 on
            // the next frame.
            ResetRotationValues();
            Vector3 newRotation = transform.localEulerAngles;
            newRotation = new Vector3(newRotation.x, newRotation.y, 0);
            transform.localEulerAngles = newRotation;
        }
            
        public static void RequestStopMovingCamera(bool stop)
        {
            if (Instance)
            {
                Instance.stopMovingCamera.Request(stop, Instance);
            }
        }

        public static void SetEnabled(bool enabled)
        {
            if (Instance)
            {
                Instance.enabled = enabled;
            }
        }
            
        public static void ResetRotationValues()
        {
            if (Instance)
            {
                Instance.DoResetRotationValues();
            }
        }

        private void DoResetRotationValues()
        {
            Vector3 temp = transform.localEulerAngles;
            rotationX = temp.y;
            rotationY = -temp.x;
        }

        /// <summary>
        /// Angles below -180 are wrapped before clamping: -330 becomes 360 - 330 = 30, and -200
        /// becomes 160 and is then clamped to max.
        /// </summary>
        public static float ClampAngle(float angle, float min, float max)
        {
            if (angle < -180)
            {
                angle = 360 - Mathf.Abs(angle);
            }
                
            return Mathf.Clamp(angle, min, max);
        }
    }
}
