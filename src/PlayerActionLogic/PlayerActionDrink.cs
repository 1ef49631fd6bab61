/*
 * Handles drinking from either potion with one action: the base input picks the health flask, the
 * wizard oil input picks the oil, and the flask wins if both are pressed in the same frame.
 * TriggerReady records the choice, and ProcessTrigger shows the bottle and locks the choice in
 * activeDrinkType. The start of the active frames consumes the potion through Player.DrinkPotion
 * and empties the shown bottle, while ProcessCancel hides both bottles.
 */
using PlayerLogic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace PlayerActionLogic
{
    public class PlayerActionDrink : PlayerActionBase
    {
        public enum DrinkType
        {
            None,
            HealthFlask,
            WizardOil
        }

        public override string[] AnimationNames { get; } = {"Drink"
            
        
        };

        /// <summary>
        /// Overwritten each time TriggerReady returns true, including while the action waits in the
        /// buffer. activeDrinkType is fixed at trigger time, so the potion consumed matches the
        /// bottle shown.
        /// </summary>
        private DrinkType inputDrinkType;
        private DrinkType activeDrinkType;
        private InputActionReference wizardOilInput;
        
        private PotionModelData potionModelData;

        public PlayerActionDrink(Animator animator, InputActionReference inputActionReference, InputActionReference useWizardOil, PotionModelData potionModel) : base(animator, inputActionReference)
        {
            this.wizardOilInput = useWizardOil;
            this.potionModelData = potionModel;
        }

        /// <summary>
        /// Reading this property has a side effect: a true result stores which potion was chosen.
        /// </summary>
        public override bool TriggerReady
        {
            get
            {
                DrinkType newDrinkType = DrinkType.None;

                if (base.TriggerReady)
                {
                    newDrinkType = DrinkType.HealthFlask;
                }
                else if (InputManager.OnButtonDown(wizardOilInput))
                {
                    newDrinkType = DrinkType.WizardOil;
                }

                if (newDrinkType == DrinkType.None)
                {
                    return false;
                }
                
                inputDrinkType = newDrinkType;
                return true;
            }
        }

        public override bool HideWeapon => true;
        public override bool IgnoreWeaponSpeed => true;

        protected override void ProcessTrigger()
        {
            PlayerIKController.PlayRigAnimation("Drink Idle");
            Animator.Play("Drink");

            // The fill shows only when stock is left; with zero health potions, the flask appears
            // empty.
            switch (inputDrinkType)
            {
                case DrinkType.HealthFlask:
                    potionModelData.HealthFlaskRoot.SetActive(true);
                    potionModelData.HealthFlaskFill.SetActive(Player.PlayerInventory.HealthPotions > 0);
                    break;
                case DrinkType.WizardOil:
                    potionModelData.WizardOilRoot.SetActive(true);
                    potionModelData.WizardOilFill.SetActive(Player.PlayerInventory.WizardOils > 0);
                    break;
            }

            activeDrinkType = inputDrinkType;
        }

        protected override void ProcessCancel()
        {
            potionModelData.HealthFlaskRoot.SetActive(false);
            potionModelData.WizardOilRoot.SetActive(false);
            
            activeDrinkType = DrinkType.None;
        }

        /// <summary>
        /// Consumes the potion chosen at trigger time, then hides the liquid in that bottle.
        /// </summary>
        protected override void ProcessBeginActiveFrames(string eventName)
        {
            Player.DrinkPotion(activeDrinkType);

            switch (activeDrinkType)
            {
                case DrinkType.HealthFlask:
                    potionModelData.HealthFlaskFill.SetActive(false);
                    break;
                case DrinkType.WizardOil:
                    potionModelData.WizardOilFill.SetActive(false);
                    break;
            }
        }
    }
}
