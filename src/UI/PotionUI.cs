/*
 * Tracks progress toward new health potions and wizard oils and shows their counts and fill bars.
 * Fill calls add progress points directly to the player's inventory fields. Each 100 points
 * becomes one potion until PotionMax is reached, after which further progress is dropped. Once a
 * potion type is at PotionMax, the count display swaps that type's fill bar parent for a max
 * label.
 */
using System;
using PlayerLogic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    [Serializable]
    public class PotionUI : ProtectedSingletonBehavior<PotionUI>
    {
        [SerializeField] private TextMeshProUGUI healthPotionCount = null;
        [SerializeField] private TextMeshProUGUI wizardOilCount = null;

        [SerializeField] private Image healthPotionFill = null;
        [SerializeField] private Image wizardOilFill = null;

        [SerializeField] private GameObject healthMaxText = null;
        [SerializeField] private GameObject wizardOilMaxText = null;

        public static void UpdateHealthPotionFill(int amount)
        {
            if (Instance)
            {
                Instance.DoUpdateHealthPotionFill(amount);
            }
        }

        void DoUpdateHealthPotionFill(int amount)
        {
            PlayerInventory inventory = Player.PlayerInventory;
            // The progress and count fields are passed by reference, so UpdatePotionFill writes
            // straight into the inventory.
            UpdatePotionFill(amount, ref inventory.HealthPotionProgress, ref Player.PlayerInventory.HealthPotions, healthPotionFill);
        }

        public static void UpdateWizardOilFill(int amount)
        {
            if (Instance)
            {
                Instance.DoUpdateWizardOilFill(amount);
            }
        }

        void DoUpdateWizardOilFill(int amount)
        {
            PlayerInventory inventory = Player.PlayerInventory;
            Instance.UpdatePotionFill(amount, ref inventory.WizardOilProgress, ref inventory.WizardOils, wizardOilFill);
        }

        public static void UpdatePotionCount()
        {
            if (Instance)
            {
                Instance.DoUpdatePotionCount();
            }
        }

        void DoUpdatePotionCount()
        {
            int healthPotions = Player.PlayerInventory.HealthPotions;
            int wizardOils = Player.PlayerInventory.WizardOils;

            healthPotionCount.text = $"x  {healthPotions}";
            wizardOilCount.text = $"x  {wizardOils}";

            if (healthPotions >= PlayerInventory.PotionMax)
            {
                healthMaxText.SetActive(true);
                healthPotionFill.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                healthMaxText.SetActive(false);
                healthPotionFill.transform.parent.gameObject.SetActive(true);
            }

            if (wizardOils >= PlayerInventory.PotionMax)
            {
                wizardOilMaxText.SetActive(true);
                wizardOilFill.transform.parent.gameObject.SetActive(false);
            }
            else
            {
                wizardOilMaxText.SetActive(false);
                wizardOilFill.transform.parent.gameObject.SetActive(true);
            }
        }

        void UpdatePotionFill(int amount, ref int potionProgress, ref int potions, Image fillImage)
        {
            // At the cap, incoming progress is discarded and the stored progress is reset to 0.
            if (potions >= PlayerInventory.PotionMax)
            {
                potionProgress = 0;
                return;
            }

            potionProgress += amount;

            // For example, with room for two more potions, progress 80 plus 150 gives 230, which
            // yields two potions and leaves 30, a fill of 0.3. If the cap is reached partway
            // through the loop, the leftover progress is set to 0.
            while(potionProgress >= 100)
            {
                if(potions < PlayerInventory.PotionMax)
                {
                    potions += 1;
                    // The count text is refreshed for each new potion, which also switches in the
                    // max label when the cap is reached.
                    UpdatePotionCount();
                    potionProgress -= 100;
                }
                else
                {
                    potionProgress = 0;
                    break;
                }
            }

            // The fill is the remaining progress as a fraction of 100.
            fillImage.fillAmount = (potionProgress / 100f);
        }
    }
}
