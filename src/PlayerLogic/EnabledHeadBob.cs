/*
 * Moves this object's local position up and down in half-second smoothed strokes while the
 * referenced movement controller is enabled and moving, and eases it back toward the local origin
 * otherwise. Each time movement resumes, the bob starts again from the current position.
 */
using UnityEngine;

namespace PlayerLogic
{
    /// <summary>
    /// For head bobbing when movement is enabled.
    /// </summary>
    public class EnabledHeadBob : MonoBehaviour
    {
        [SerializeField] private PlayerMovementController playerMovementController;
        
        const float BobDuration = .5f;
        const float BobAmount = .075f;
        float bobTime = BobDuration;
        bool goingUp;
        Vector3 up;
        Vector3 down;
        Vector3 startPos;

        private void Awake()
        {
            startPos = transform.localPosition;
            up = new Vector3(0, BobAmount, 0);
            down = new Vector3(0, -BobAmount, 0);
        }
        
        void Update()
        {
            // True when the "Head Bob" preference is stored as "false", which means bobbing is
            // turned off.
            bool enabledHeadBob = PlayerPrefs.HasKey("Head Bob") && (PlayerPrefs.GetString("Head Bob") == "false");
            
            if (!playerMovementController.enabled ||
                enabledHeadBob||
                !playerMovementController.IsMoving)
            {
                Vector3 pos = transform.localPosition;
                pos = Vector3.Lerp(pos, Vector3.zero, Time.deltaTime * 5f);
                transform.localPosition = pos;
                startPos = pos;
                bobTime = 0f;
                return;
            }

            // Each stroke starts from where the previous one ended and heads to +0.075 or -0.075;
            // bobTime is reset to 0 while idle, so the first stroke after moving again starts
            // fresh.
            if (bobTime > BobDuration)
            {
                bobTime = 0f;
                goingUp = !goingUp;
                startPos = transform.localPosition;
            }
            
            bobTime += Time.deltaTime;
            
            float lerpAmount = bobTime / BobDuration;

            lerpAmount = LerpFunctions.SmoothStep(lerpAmount);

            transform.localPosition = goingUp ? 
                    Vector3.Lerp(startPos, up, lerpAmount) : 
                    Vector3.Lerp(startPos, down, lerpAmount);
        }
    }
}
