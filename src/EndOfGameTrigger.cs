/*
 * Runs the closing sequence of the maw level. ActivateTrigger arms the collider and sets up the
 * return portal and orbs, and the first Player contact then locks movement and pausing and starts
 * EndSequence. The coroutine first eases the player onto the lift start over SnapTime. It then
 * lifts them to the lift end over FloatTime while fading the camera background, river foam, maw
 * glow and blood tears. After that, stayFloating makes Update pin the player at the lift end every
 * frame, and the end story book opens one SnapTime later.
 */
using System.Collections;
using BehaviorDesigner.Runtime;
using PlayerLogic;
using UI;
using UnityEngine;
using Random = UnityEngine.Random;

public class EndOfGameTrigger : MonoBehaviour
{
    /// 
    /// The transform of the player's head in the maw model.
    /// 
    public Transform HeadTransform;
    public GameObject ReturnPortalTutorialController;
    public ComponentEnabler OptionalReturnPortal;
    public Collider Trigger;
    public GameObject LiftAudio;
    public Transform StartLiftTransform;
    public Transform EndLiftTransform;
    public MeshRenderer BloodRiverMeshRenderer;
    public MeshRenderer[] MawHeadAndHandMeshRenderers;
    public Transform BloodTears1;
    public Transform BloodTears2;
    public ComponentEnabler SkyOrbComponentEnabler;
    public ComponentEnabler GroundOrbComponentEnabler;

    /// <summary>
    /// Set on the first Player contact, so the sequence starts only once even though the collider
    /// stays enabled.
    /// </summary>
    private bool triggered;
    /// <summary>
    /// Once true, Update warps the player to the lift end every frame; nothing in this class sets
    /// it back to false.
    /// </summary>
    private bool stayFloating;

    private static readonly int Foam = Shader.PropertyToID("_Foam");
    private static readonly int Intensity = Shader.PropertyToID("_Intensity");
    private const float FloatTime = 10f;
    private const float SnapTime = 1f;

    private void Awake()
    {
        // The collider starts disabled, so the end cannot be reached until ActivateTrigger runs.
        Trigger.enabled = false;
        OptionalReturnPortal.DisableComponents();
        ReturnPortalTutorialController.SetActive(false);
    }

    public void OnTriggerEnter(Collider other)
    {
        if (!other.CompareTag("Player") || triggered)
        {
            return;
        }

        triggered = true;
        PlayerMovementController.Activate(false);
        Player.SetDoNotUpdatePlayerMove(true);
        TimeScaleController.SetDoNotAllowPause(true);
        StartCoroutine(EndSequence());
    }

    private void Update()
    {
        if (stayFloating)
        {
            PlayerMovementController.Warp(EndLiftTransform.position);
        }
    }

    public void ActivateTrigger()
    {
        Trigger.enabled = true;
        
        // Three or more completed trials unlock the optional return portal; with fewer, the
        // tutorial controller is shown instead.
        if (TrialArenaController.TrialsCompleted > 2)
        {
            OptionalReturnPortal.EnableComponents();
        }
        else
        {
            ReturnPortalTutorialController.SetActive(true);
        }

        GroundOrbComponentEnabler.EnableComponents();
        SkyOrbComponentEnabler.DisableComponents();
        
        LevelProgressKey key = MawController.GetProgressKey();
        // Progress is saved only when the maw controller returns a key.
        if (key)
        {
            Global.SaveLevelProgress(key.name, ProgressBlock.ProgressState.VisitedCompleted);
        }
    }

    private IEnumerator EndSequence()
    {
        float currentTime = 0f;
        Vector3 playerStartPos = Player.Transform.position;
        LiftAudio.SetActive(true);

        while (currentTime < SnapTime)
        {
            var t = currentTime / SnapTime;
            
            PlayerMovementController.Warp(Vector3.Lerp(playerStartPos, StartLiftTransform.position, LerpFunctions.SmootherStep(t)));

            currentTime += Time.deltaTime;
            yield return null;
        }

        // Dark red starting colour, faded to black over the float.
        Color camStartColor = new Color(0.5f, 0f, 0f);
        float initialIntensity = MawHeadAndHandMeshRenderers[0].material.GetFloat(Intensity);
        var bloodTearsInitialScale = BloodTears1.localScale;
        // The target keeps the tears' height but shrinks width and depth to zero. BloodTears2 also
        // uses BloodTears1's starting scale.
        var bloodTearsTargetScale = new Vector3(0f, BloodTears1.localScale.y, 0f);

        Vector4 startFoam = BloodRiverMeshRenderer.material.GetVector(Foam);
        // Foam x is forced to 2 as the start value and eased to 0, while y, z and w are held.
        startFoam.x = 2f;

        currentTime = 0f;
        while (currentTime < FloatTime)
        {
            float t = currentTime / FloatTime;
            
            PlayerMovementController.Warp(Vector3.Lerp(StartLiftTransform.position, EndLiftTransform.position, LerpFunctions.SmootherStep(t)));
            Player.PlayerCam.backgroundColor = Color.Lerp(camStartColor, Color.black, LerpFunctions.Sinerp(t));
            
            BloodRiverMeshRenderer.material.SetVector(Foam, Vector4.Lerp(startFoam, new Vector4(0, startFoam.y, startFoam.z, startFoam.w), LerpFunctions.SuperCoserp(t)));
            
            foreach (var meshRenderer in MawHeadAndHandMeshRenderers)
            {
                // Every renderer's glow rises linearly from the first renderer's starting
                // intensity to 2.
                meshRenderer.material.SetFloat(Intensity, Mathf.Lerp(initialIntensity, 2f, t));
            }
            
            BloodTears1.localScale = Vector3.Lerp(bloodTearsInitialScale, bloodTearsTargetScale, LerpFunctions.SmootherStep(t));
            BloodTears2.localScale = Vector3.Lerp(bloodTearsInitialScale, bloodTearsTargetScale, LerpFunctions.SmootherStep(t));

            currentTime += Time.deltaTime;
            yield return null;
        }

        stayFloating = true;
        // The loop ends with t just under 1, so this warp puts the player exactly on the lift end.
        PlayerMovementController.Warp(EndLiftTransform.position);
        LiftAudio.SetActive(false);
        yield return new WaitForSeconds(SnapTime);
        
        StoryBookManager.ShowEndStoryBook();
    }
}
