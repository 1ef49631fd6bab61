/*
 * Sells potions at a shrine. BuyPotion checks the cost against the player's essence and the carry
 * limit for the shrine's type, then adds one potion and calls PlaySuccess, which plays the
 * effects, deducts essence and refreshes the potion UI. PlayPotionEffect is static and charges
 * essence only when shop is true.
 */
using System;
using PlayerLogic;
using UI;
using UnityEngine;

public class PotionShrine : MonoBehaviour
{
    [SerializeField] PotionType potionType;
    
    public PotionType PotionTypeGetter => potionType;
    
    public enum PotionType
    {
        None,
        Red, 
        Green, 
        Blue
    }

    public void BuyPotion()
    {
        switch (potionType)
        {
            case PotionType.Red:
                // Fails when the cost exceeds essence or the count is already PotionMax. Example:
                // with PotionMax 3, a count of 3 fails (3 > 2), while a count of 2 buys up to 3.
                if (MathFormulas.GetHealthPotionCost() > PlayerInventory.Essence || Player.PlayerInventory.HealthPotions > PlayerInventory.PotionMax - 1)
                {
                    PlayFail();
                    return;
                }
                // Essence is deducted afterwards, inside PlayPotionEffect, since PlaySuccess
                // passes shop as true.
                Player.PlayerInventory.HealthPotions++;
                PlaySuccess(potionType);
                break;
            case PotionType.Blue:
                if (MathFormulas.GetWizardOilCost() > PlayerInventory.Essence || Player.PlayerInventory.WizardOils > PlayerInventory.PotionMax - 1)
                {
                    PlayFail();
                    return;
                }
                Player.PlayerInventory.WizardOils++;
                PlaySuccess(potionType);
                break;
            case PotionType.None:
                break;
            // Any other value, including Green, throws.
            default:
                throw new ArgumentOutOfRangeException();
        }
        
    }

    public void PlayFail()
    {
        SoundBridge.Hooks.DashSfx.Play(transform.position);
    }
    
    public void PlaySuccess(PotionType newPotionType)
    {
        PlayPotionEffect(newPotionType, true);
        PotionUI.UpdatePotionCount();
    }
    
    /// <summary>
    /// Always plays the drink sound at the player camera. Red and Blue also play an effect and,
    /// when shop is true, subtract their cost. Green and None play only the sound.
    /// </summary>
    public static void PlayPotionEffect(PotionType potionType, bool shop)
    {
        var player = Player.PlayerCam;
        
        SoundBridge.Hooks.PotionDrinkSfx.Play(player.transform.position);

        var pos = player.transform.position;

        switch (potionType)
        {
            case PotionType.Red:
            {
                EffectsReferences.HealthPotionEffectsPlayer.PlayEffect(pos, player.transform);
                if (shop)
                {
                    Player.PlayerInventory.AddEssence(-MathFormulas.GetHealthPotionCost());
                }
                break;
            }
            case PotionType.Green:
            {
                break;
            }
            case PotionType.Blue:
            {
                EffectsReferences.WizardOilEffectsPlayer.PlayEffect(pos, player.transform);
                if (shop)
                {
                    Player.PlayerInventory.AddEssence(-MathFormulas.GetWizardOilCost());
                }

                break;
            }
        }
    }
}
