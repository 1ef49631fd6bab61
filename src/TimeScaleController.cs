/*
 * Owns Time.timeScale: Update recomputes it every frame from the pause state, the slow-motion
 * value and the test multiplier. SlowMo starts a coroutine that holds a 0.1 scale with a jittering
 * camera FOV, then ramps back to 1, scaling the physics step alongside.
 */
using System.Collections;
using Michsky.UI.Dark;
using PlayerLogic;
using UnityEngine;

public class TimeScaleController : ProtectedSingletonBehavior<TimeScaleController>
{
    public const float NormalTimeScale = 1f;
    public const float NormalFixedDeltaTime = 0.0133f;
    
    private Coroutine timeScaleCoroutine;
    private float slowMotionTimeScale;
    private bool doNotAllowPause;

    public static bool DoNotAllowPause => Instance && Instance.doNotAllowPause;
    /// <summary>
    /// Slow motion lasts exactly as long as the coroutine handle is set.
    /// </summary>
    public static bool SlowMotion => Instance && Instance.timeScaleCoroutine != null;
    
    protected override void ProcessAwake()
    {
        Time.timeScale = NormalTimeScale;
        Time.fixedDeltaTime = NormalFixedDeltaTime;
    }

    private void Update()
    {
        // While slow motion runs, its coroutine sets the base scale; otherwise the scale is 0 when
        // paused and 1 when not.
        Time.timeScale = GameSession.GamePaused ? 0f : SlowMotion ? slowMotionTimeScale : 1f;
        // For example, slow motion at 0.1 with test slow time on gives 0.01.
        Time.timeScale *=  TestModeController.TestTimeScaleMultiplier;
    }

    public static void SetDoNotAllowPause(bool val)
    {
        if (Instance)
        {
            Instance.doNotAllowPause = val;
        }
    }

    /// <summary>
    /// Disabling stops Update, which leaves Time.timeScale at its last value.
    /// </summary>
    public static void Enable(bool enable)
    {
        if (Instance)
        {
            Instance.enabled = enable;
        }
    }

    public static void SlowMo(float timeScaleDuration = 0.1f)
    {
        if (Instance)
        {
            Instance.DoSlowMo(timeScaleDuration);
        }
    }
    private void DoSlowMo(float timeScaleDuration = 0.1f)
    {
        // A zero or negative duration starts nothing.
        if (timeScaleDuration <= 0f) { return; }
        
        // A new call restarts the effect from full slow motion.
        if (timeScaleCoroutine != null)
        {
            StopCoroutine(timeScaleCoroutine);
            Time.timeScale = 1f;
        }
       
        timeScaleCoroutine = StartCoroutine(DisableTimeScale(timeScaleDuration));
    }
    
    /// <summary>
    /// Runs two phases, each lasting timeScaleDuration seconds of unscaled time, with paused frames
    /// not counted.
    /// </summary>
    private IEnumerator DisableTimeScale(float timeScaleDuration = 0.1f)
    {
        float lerpTime = timeScaleDuration;
        Time.timeScale = slowMotionTimeScale = 0.1f;
        // The physics step is cut to a tenth along with the time scale, so the number of physics
        // steps per real second stays the same.
        Time.fixedDeltaTime = 0.00133f;
        float ogFov = Player.PlayerCam.fieldOfView;
        float slowDownTime = 0f;

        while (slowDownTime < lerpTime)
        {
            if (!GameSession.GamePaused)
            {
                slowDownTime += Time.unscaledDeltaTime;
                var fov = Random.Range(ogFov - 10, ogFov + 10);
                // Each frame eases the FOV toward a new random value within 10 of the starting
                // FOV.
                Player.SetCamFoV(Mathf.Lerp(Player.PlayerCam.fieldOfView, fov, Time.unscaledDeltaTime * 10f));
            }
            
            yield return null;
        }

        Player.SetCamFoV(QualityManager.GetFovValue());
        float speedUpTime = 0f;
        
        while (speedUpTime < lerpTime)
        {
            if (!GameSession.GamePaused)
            {
                speedUpTime += Time.unscaledDeltaTime;
                // A linear ramp: with a duration of 0.1, the scale is 0.55 after 0.05 seconds.
                Time.timeScale = slowMotionTimeScale = Mathf.Lerp(0.1f, 1f, speedUpTime / lerpTime);
                Time.fixedDeltaTime = Mathf.Lerp(0.00133f, NormalFixedDeltaTime, speedUpTime / lerpTime);
            }
            
            yield return null;
        }
        
        // Clearing the handle makes SlowMotion false, so Update returns to a scale of 1.
        timeScaleCoroutine = null;
    }
}
