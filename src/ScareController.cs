/*
 * Singleton that decides when a jump scare may happen and tracks which JumpScare zones hold the
 * player. Update counts seconds since the last scare. ScareReady turns true once that exceeds a
 * cooldown drawn by ResetScareTimer. Registered zones, together with the perk and challenge-orb
 * checks, decide whether HorrifiedSpeedMultiplier halves speed. The static accessors return false,
 * or a multiplier of 1, when no instance exists.
 */
using System.Collections.Generic;
using UnityEngine;
using ChallengeOrbs;

public class ScareController : ProtectedSingletonBehavior<ScareController>
{
    /// <summary>
    /// When set, ScareReady is true regardless of the cooldown.
    /// </summary>
    [SerializeField] private bool testScares;

    /// <summary>
    /// Lower and upper bounds in seconds for the random cooldown.
    /// </summary>
    private static Vector2 scareCooldownMinMax = new Vector2(30f, 120f);

    private float scareCooldown = 0f;
    private float timeSinceLastScare = 0f;
    private bool PScareReady => testScares || timeSinceLastScare > scareCooldown;
    public static bool ScareReady => Instance && Instance.PScareReady;
    public static bool SpookGrabbed => Instance && Instance.pSpookGrabbed;
    public static bool TestScares => Instance && Instance.testScares;

    /// <summary>
    /// A set, so repeated add requests from one JumpScare register it once, and a single remove
    /// clears it.
    /// </summary>
    public HashSet<JumpScare> JumpScareDangerZones = new HashSet<JumpScare>();
    bool playerIsHorrified = false;
    private float PHorrifiedSpeedMultiplier => !playerIsHorrified ? 1f : 0.5f;
    bool pSpookGrabbed;

    public static float HorrifiedSpeedMultiplier
    {
        get
        {
            if (!Instance) return 1f;
            return Instance.PHorrifiedSpeedMultiplier;
        }
    }

    protected override void ProcessAwake()
    {
        ResetScareTimer();
    }

    void Update()
    {
        // Recomputed every frame. The player is horrified only while at least one zone is
        // registered, the EscapeArtist perk is absent and the JumpScareSlow challenge orb is held.
        playerIsHorrified = (JumpScareDangerZones.Count > 0) && !PlayerLogic.Player.HasPerkType(PerkDataEquip.EquipPerkType.EscapeArtist) &&
            PlayerLogic.Player.HasChallengeOrb(ChallengeOrbData.ChallengeType.JumpScareSlow);
        // Returns before the increment, so time spent while the graveyard is active in a session
        // never counts toward the cooldown.
        if (GameSession.Exists && GraveyardController.Active)
        {
            timeSinceLastScare = 0f;
            return;
        }
        timeSinceLastScare += Time.deltaTime;
    }

    public static void SetSpookGrabbed(bool val)
    {
        if (!Instance) return;

        Instance.pSpookGrabbed = val;
    }

    public static void ResetScareTimer()
    {
        if (!Instance) return;

        Instance.DoResetScareTimer();
    }

    private void DoResetScareTimer()
    {
        // The float overload can return any value from 30 to 120 seconds inclusive.
        scareCooldown = Random.Range(scareCooldownMinMax.x, scareCooldownMinMax.y);
        timeSinceLastScare = 0f;
    }

    public static void HorrifyPlayer(JumpScare requester, bool add)
    {
        if (!Instance) return;

        Instance.DoHorrifyPlayer(requester, add);
    }

    private void DoHorrifyPlayer(JumpScare requester, bool add)
    {
        if (add)
        {
            if (!JumpScareDangerZones.Contains(requester))
            {
                JumpScareDangerZones.Add(requester);
            }
        }
        else
        {
            JumpScareDangerZones.Remove(requester);
        }
    }
}
