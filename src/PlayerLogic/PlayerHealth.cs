/*
 * Owns the player's HealthData and keeps the health bar, a low-health vignette and listeners of
 * UpdatePlayerHealthEvent in step with it. Initialize must run before Update, since both per-frame
 * steps read healthData. Every change goes through UpdatePlayerHealth, which also records whether
 * health was low. TakeDamage uses that record to play the warning sound only when health first
 * drops into the low range. Parries announced by PlayerGuard heal the player when the
 * UnyieldingFaith perk is held.
 */
using System;
using Colorful;
using UnityEngine;

namespace PlayerLogic
{
    public class PlayerHealth : MonoBehaviour
    {
        public static event Action<HealthData> UpdatePlayerHealthEvent = _ => { };

        private PlayerStats PlayerStats { get; set; }

        [SerializeField] private FastVignette fastVignette;

        /// <summary>
        /// The bottom quarter of health; used only for the one-time warning sound.
        /// </summary>
        private bool LowHealth => healthData.HealthRatio <= 0.25f;
        public bool HealthDepleted => healthData.HealthDepleted;

        private HealthData healthData;

        private bool healthWasLow;
        private float healthRegenTime;

        private const float HealthRegenDuration = 5f, VignetteShowDuration = 8f;
        private float vignetteShowTime;

        private float initialVignetteDarkness;
        private Color initialVignetteColor;

        public float GetHealthRatio() => healthData.HealthRatio;
        
        /// <summary>
        /// Converts a fraction of max health into whole damage, rounding up: max 80 and ratio 0.12
        /// give 9.6, so 10.
        /// </summary>
        public int GetHealthRatioDamage(float ratio) => Mathf.CeilToInt(healthData.MaxHealth * ratio);

        public float GetDamageHealthRatio(float damage) => damage / healthData.MaxHealth;

        private void Awake()
        {
            initialVignetteDarkness = fastVignette.Darkness;
            initialVignetteColor = fastVignette.Color;
            PlayerGuard.ParryEvent += OnParry;
        }

        private void OnDestroy()
        {
            PlayerGuard.ParryEvent -= OnParry;
        }

        private void Update()
        {
            UpdateHealthRegen();
            UpdateHealthVignette();
        }

        public void Initialize(PlayerStats playerStats)
        {
            // Every hit and heal goes through healthData, so this call must come before any other
            // call.
            healthData = new HealthData(playerStats.Health);
            PlayerStats = playerStats;
        }

        private void UpdateHealthVignette()
        {
            vignetteShowTime += Time.deltaTime;
            var healthRatio = healthData.HealthRatio;
            // Shown only below 60% health. Darkness moves from its initial value toward 0.2 across
            // the 0.1 to 0.6 health band.
            fastVignette.enabled = healthRatio < 0.6f;

            if (!fastVignette.enabled)
            {
                return;
            }

            float healthRemapped = MathFormulas.Remap(healthRatio, 0.1f, 0.6f, 0f, 1f);
            fastVignette.Darkness = Mathf.Lerp(initialVignetteDarkness, 0.2f, healthRemapped);
            // TakeDamage resets vignetteShowTime, so the tint fades from the initial colour to
            // dark red over 8 s after the last damage.
            float vignetteRatio = vignetteShowTime / VignetteShowDuration;
            fastVignette.Color = Color.Lerp(initialVignetteColor, new Color(.1f,0f,0f), vignetteRatio);
        }

        private void UpdateHealthRegen()
        {
            // Regeneration uses the half-health line, while LowHealth uses a quarter.
            bool isLowOnHealth = healthData.HealthRatio <= 0.5;

            if (isLowOnHealth && Player.HasPerkType(PerkDataEquip.EquipPerkType.Regenerator))
            {
                healthRegenTime += Time.deltaTime;
            }
            else
            {
                healthRegenTime = 0f;
            }

            // With Regenerator and health at or below half, this calls ReplenishHealth(1) once 5 s
            // pass with no damage, because TakeDamage resets the timer. Above half, the timer is
            // reset.
            if (healthRegenTime < HealthRegenDuration || !isLowOnHealth)
            {
                return;
            }

            ReplenishHealth(1);
            Player.PlayerInventory.PerkUseDurability(PerkDataEquip.EquipPerkType.Regenerator, 4f);
        }

        public void RefreshHealth()
        {
            // Keeps the same fraction when max health changes: 50 of 100 becomes 100 of 200.
            float ratio = healthData.HealthRatio;
            healthData.SetMaxHealth(PlayerStats.Health);
            healthData.SetHealth(ratio);
            UpdatePlayerHealth();
        }

        public void TakeDamage(int damage)
        {
            vignetteShowTime = 0f;
            healthRegenTime = 0f;
            healthData.TakeDamage(damage);
            
            // Plays only when this hit first drops health into the bottom quarter.
            if (LowHealth && !healthWasLow)
            {
                SoundBridge.Hooks.LowHealthSfx.Play(Player.PlayerCam.transform.position);
            }

            UpdatePlayerHealth();
        }

        public void ReplenishHealth(float ratio = 1f)
        {
            healthData.ReplenishHealth(ratio);
            UpdatePlayerHealth();
        }

        public void SetHealth(int health)
        {
            healthData.SetHealth(health);
            UpdatePlayerHealth();
        }

        private void UpdatePlayerHealth()
        {
            UI.PlayerProgressBars.UpdateHealthBar(healthData.HealthRatio);
            UpdatePlayerHealthEvent.Invoke(healthData);
            // Recorded after each change so that the next TakeDamage compares against it.
            healthWasLow = LowHealth;
        }

        private void OnParry()
        {
            if (!Player.HasPerkType(PerkDataEquip.EquipPerkType.UnyieldingFaith))
            {
                return;
            }

            Player.PlayerInventory.PerkUseDurability(PerkDataEquip.EquipPerkType.UnyieldingFaith, 1f);
            ProcController.PerfectParryExplosion(25);
            ReplenishHealth(0.2f);
        }
    }
}
