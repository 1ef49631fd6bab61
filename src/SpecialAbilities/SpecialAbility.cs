/*
 * Runs a state machine for each ability. TriggerAbility moves it from Ready to Triggered, or
 * straight to OnCooldown when Data.Duration is 0, and Update advances one timer that ends the
 * triggered phase and then the cooldown. The timer counts unscaled seconds, stops while the game
 * is paused and restarts at 0 on trigger and when the triggered phase ends; all ratios and
 * remaining times read from it. Subclasses supply OnTrigger and may hook OnUpdate and OnCooldown.
 */
using System;
using PlayerActionLogic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace SpecialAbilities
{
    public abstract class SpecialAbility : MonoBehaviour
    {
        public enum AbilityState
        {
            Ready,
            Triggered,
            OnCooldown
        }

        public static event Action<SpecialAbility> SpecialAbilityTriggeredEvent = _ => { };

        public SpecialAbilityData Data { get; set; }
        public AbilityState MyState { get; set; }

        private float timer;

        public float GetCooldown()
        {
            if (!Data)
            {
                return 0.0f;
            }

            // Transcendence halves the cooldown: a 10 s cooldown becomes 5 s.
            float multiplier = PlayerLogic.Player.HasPerkType(PerkDataEquip.EquipPerkType.Transcendence) ? 0.5f : 1.0f;
            return Data.Cooldown * multiplier;
        }

        public bool IsActive<T>() where T : SpecialAbility
        {
            // True only for an instance of T that is still inside its triggered phase.
            return this is T && GetRemainingDuration() > 0.0f;
        }

        public void Deactivate<T>() where T : SpecialAbility
        {
            if (IsActive<T>())
            {
                Deactivate(true);
            }
        }

        public float GetDurationRatio()
        {
            if (MyState != AbilityState.Triggered)
            {
                return 0.0f;
            }

            return timer/Data.Duration;
        }

        public float GetCooldownRatio()
        {
            if (MyState != AbilityState.OnCooldown)
            {
                return 0.0f;
            }

            return timer/GetCooldown();
        }

        public float GetRemainingCooldown()
        {
            if (MyState != AbilityState.OnCooldown)
            {
                return 0.0f;
            }

            return GetRemaining(GetCooldown());
        }

        public float GetRemainingDuration()
        {
            if (MyState != AbilityState.Triggered)
            {
                return 0.0f;
            }

            return GetRemaining(Data.Duration);
        }

        private float GetRemaining(float maxRemaining)
        {
            // Example: Duration 3 with timer 1.2 leaves 1.8; once the timer passes 3 the result
            // stays 0.
            return Mathf.Clamp(maxRemaining - timer, 0.0f, maxRemaining);
        }

        public bool CanTriggerAbility => MyState == AbilityState.Ready && !PlayerLogic.PlayerRaycast.CanSell;

        public void TriggerAbility()
        {
            timer = 0.0f;
            // The event fires before the state changes, so listeners still see Ready.
            SpecialAbilityTriggeredEvent(this);
            // With zero duration Deactivate is never reached, so OnCooldown is not called for that
            // trigger.
            MyState = Data.Duration > 0.0f ? AbilityState.Triggered : AbilityState.OnCooldown;
            OnTrigger();

            if (PlayerLogic.Player.HasPerkType(PerkDataEquip.EquipPerkType.Transcendence))
            {
                // Each trigger while Transcendence is held costs that perk 1.5 durability.
                PlayerLogic.Player.PlayerInventory.PerkUseDurability(PerkDataEquip.EquipPerkType.Transcendence, 1.5f);
            }
        }

        public void Update()
        {
            // Pausing freezes the timer, but the state checks below still run.
            if (!GameSession.GamePaused)
            {
                timer += Time.unscaledDeltaTime;
            }

            switch (MyState)
            {
                case AbilityState.Triggered:
                    if (timer >= Data.Duration)
                    {
                        Deactivate(false);
                    }
                    break;
                case AbilityState.OnCooldown:
                    if (timer >= GetCooldown())
                    {
                        MyState = AbilityState.Ready;
                    }
                    break;
                case AbilityState.Ready:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            OnUpdate();
        }

        public void Deactivate(bool earlyCancel)
        {
            if (MyState != AbilityState.Triggered)
            {
                return;
            }

            // Resetting here makes the cooldown count from the moment the ability ends, early
            // cancels included.
            timer = 0.0f;
            MyState = AbilityState.OnCooldown;
            OnCooldown(earlyCancel);
        }

        public void AdvanceCooldown()
        {
            if (MyState == AbilityState.OnCooldown)
            {
                // Adds one second of cooldown progress; Update sets Ready once the timer reaches
                // GetCooldown.
                timer += 1;
            }
        }

        public void ResetCooldown()
        {
            if (MyState == AbilityState.OnCooldown)
            {
                // Completes the cooldown, so the next Update sets Ready.
                timer = GetCooldown();
            }
        }

        protected virtual void OnUpdate()
        {
        }

        protected abstract void OnTrigger();

        protected virtual void OnCooldown(bool earlyCancel)
        {
        }
    }
}
