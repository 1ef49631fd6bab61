/*
 * Lets the player pay essence to refill a PerkOrbController with new random perks, at most once
 * per half second. Update turns the station off once any orb has been deactivated.
 */
using UnityEngine;

public class PerkReroller : MonoBehaviour
{
    public PerkOrbController PerkOrbController;
    public Collider TriggerCollider;
    public ParticleSystem Particles;
    
    float rerollTimeStamp;

    /// <summary>
    /// Once an orb is deactivated, the collider and this component are disabled, so Update stops
    /// running. Particles play only while the choice is still open.
    /// </summary>
    void Update()
    {
        if (PerkOrbController.AnyDeactivated())
        {
            TriggerCollider.enabled = false;
            enabled = false;
            if (Particles.isPlaying)
                Particles.Stop(true);
        }
        else
        {
            if (!Particles.isPlaying)
                Particles.Play(true);
        }
    }

    // Function for player to reroll perks
    public void RerollPerks()
    {
        // The timestamp starts at 0, so calls in the first half second are ignored. It also
        // updates on unaffordable attempts, so those wait 0.5 s as well.
        if ((Time.time - rerollTimeStamp) < 0.5f || PerkOrbController.AnyDeactivated())
            return;

        rerollTimeStamp = Time.time;

        int cost = MathFormulas.GetPerkRerollCost();
        if (PlayerLogic.PlayerInventory.Essence < cost)
        {
            SoundBridge.Hooks.DashSfx.Play(transform);
        }
        else
        {
            // Passing true skips guaranteed perks and avoids types shown since the last history
            // clear.
            PerkOrbController.InitOrbs(true);
            SoundBridge.Hooks.OrbPickUpSfx.Play(transform.position);
            PlayerLogic.Player.PlayerInventory.AddEssence(-cost); //deduct essence
        }
    }
}
