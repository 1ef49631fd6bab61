using UI;
using UnityEngine;

/// <summary>
/// based on linear approach, we upgrade each stat with 1 in order to adjust gameplay difficulty.
/// NOTE: These stat bonus will purely used for up to, increase upgrade cost and final damage output will be calculated in exp system.
/// </summary>
public class StatUpgrade : MonoBehaviour
{
    /// <summary>
    /// Flat bonuses per upgrade: 2 for each combat stat and 5 for health.
    /// </summary>
    const int CommonBonus = 2;
    public const int AttackBonus = CommonBonus; 
    public const int DefenseBonus = CommonBonus;
    public const int LuckBonus = CommonBonus;
    public const int SpeedBonus = CommonBonus;

    public const int HealthBonus = 5; 

    float upgradeTimeStamp;
    
    // Call from Unity Event/press the button.
    public void UpgradeStats() {
	    // A 0.5 s debounce, so a double press is charged only once.
	    if (Time.time - upgradeTimeStamp < .5f) return;

	    upgradeTimeStamp = Time.time;
	    
	    var statUpgradeCost = MathFormulas.GetStatUpgradeCost();
        // Too little essence: play a sound and return without charging.
        if (PlayerLogic.PlayerInventory.Essence < statUpgradeCost) {
            SoundBridge.Hooks.DashSfx.Play(transform);
            return;
        }
        
        // Adding a negative amount deducts the cost. This happens before the offering spawns.
        PlayerLogic.Player.PlayerInventory.AddEssence(-statUpgradeCost);

        Transform playerCameraTransform = PlayerLogic.Player.PlayerCam.transform;
        // The offering is thrown from 0.25 in front of the camera and 0.05 above it.
        FoodController.SpawnFood(
	        playerCameraTransform.position + .25f * playerCameraTransform.forward + .05f * playerCameraTransform.up, 
	        0, 
	        ResourceType.SinfulOffering);
    }

    /// <summary>
    /// NOTE: this check can be done in player stat up-gradde check, here just adjusting player stat gain effects.
    /// </summary>
    public static void ApplyStatBoostWithEffects() {
        SoundBridge.Hooks.OrbPickUpSfx.Play(PlayerLogic.Player.Transform);
        SoundBridge.Hooks.OrbPowerUpSfx.Play(PlayerLogic.Player.PlayerCam.transform.position);
        
        // after upgrade state action
        Global.SessionProgressData.SinfulOfferings++;
        PlayerLogic.Player.PlayerHealth.RefreshHealth();

        // effects
        ScreenFXPlayer.PlayStatUpgradeEffect();
        
        // World-space offset of 0.2 forward and 0.15 below the camera. The effect is parented to
        // the camera.
        var upgradeEffectPosition = PlayerLogic.Player.PlayerCam.transform.forward * .2f - PlayerLogic.Player.PlayerCam.transform.up * .15f;
        EffectsReferences.StatUpgradeEffectsPlayer.PlayEffect(PlayerLogic.Player.PlayerCam.transform.position + upgradeEffectPosition, PlayerLogic.Player.PlayerCam.transform);
    }
}
