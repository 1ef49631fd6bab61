/*
 * A statue where the player spends essence to purge one random unpurged challenge orb. Update
 * recomputes CanBuy every frame from the player's orb list until a purge happens. Activate checks
 * CanBuy and the cost, pays, purges one orb and then shuts the statue down.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Events;
using PlayerLogic;

public class PurgingStatue : MonoBehaviour
{
    public Collider triggerCollider;
    public ParticleSystem fireEffect;
    public GameObject fireGlow;

    bool purgeTriggered;

    public bool CanBuy { get; private set; }

    void Update()
    {
        // After a purge, this keeps the trigger off and stops recomputing CanBuy.
        if (purgeTriggered)
        {
            triggerCollider.enabled = false;
            return;
        }

        bool GetCanBuy()
        {
            foreach (var data in Player.PlayerStats.ChallengeOrbPickUpDatum)
            {
                if (CanPurge(data))
                {
                    return true;
                }
            }
            return false;
        }

        CanBuy = GetCanBuy();
    }

    static bool CanPurge(ChallengeOrbs.ChallengeOrbPickUpData data)
    {
        return !data.ChallengePurged;
    }

    public void Activate()
    {
        // CanBuy comes from the last Update, so it reflects the orb list as of that frame.
        if (!CanBuy) return;
        int PurgeCost = MathFormulas.GetPurgingStoneCost();
        // With too little essence, a sound plays and nothing else changes.
        if (PlayerInventory.Essence < PurgeCost)
        {
            SoundBridge.Hooks.DashSfx.Play(transform);
            return;
        }
        PlayPurgeEffects(transform);
        Player.PlayerInventory.AddEssence(-PurgeCost);
        var Data = new List<ChallengeOrbs.ChallengeOrbPickUpData>();
        foreach (var data in Player.PlayerStats.ChallengeOrbPickUpDatum)
        {
            if (CanPurge(data))
            {
                Data.Add(data);
            }
        }
        // Each orb still eligible has an equal chance, since the integer Random.Range excludes its
        // upper bound.
        Data[Random.Range(0, Data.Count)].PurgeChallenge();
        // Disabling the component stops Update, and the trigger and fire visuals are turned off so
        // the statue cannot be used again.
        enabled = false;
        purgeTriggered = true;
        triggerCollider.enabled = false;
        fireGlow.SetActive(false);
        fireEffect.Stop();
    }

    public static void PlayPurgeEffects(Transform source)
    {
        SoundBridge.Hooks.OrbPickUpSfx.Play(source.position);
        SoundBridge.Hooks.OrbPowerUpSfx.Play(Player.PlayerCam.transform.position);
        UI.ScreenFXPlayer.PlayOrbSpecialPickupEffect();
    }
}
