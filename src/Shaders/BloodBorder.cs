/*
 * Drives a full-screen post-effect whose border opacity, scale and tint follow the player's
 * health. Awake zeroes the opacity and subscribes to the player health event. Each event passes
 * current and maximum health to UpdateHealth, which writes three material properties.
 * OnRenderImage blits every camera frame through that same material. OnDestroy removes the
 * subscription so the static event keeps no handler on a destroyed component.
 */
using UnityEngine;

namespace Shaders
{
    public class BloodBorder : MonoBehaviour
    {
        private static readonly int Opacity = Shader.PropertyToID("_Opacity");
        private static readonly int Scale = Shader.PropertyToID("_Scale");
        private static readonly int BloodColor = Shader.PropertyToID("_Color");

        private readonly Color slightGreen = new Color(0, 0.1f, 0, 0);
        private readonly Color slightRed = new Color(0.2f, 0, 0, 0);
        [SerializeField] public Material mat;

        // ReSharper disable Unity.PerformanceAnalysis
        private void Awake()
        {
            mat.SetFloat(Opacity, 0f);
            PlayerLogic.PlayerHealth.UpdatePlayerHealthEvent += OnUpdatePlayerHealth;
        }

        private void OnDestroy()
        {
            PlayerLogic.PlayerHealth.UpdatePlayerHealthEvent -= OnUpdatePlayerHealth;
        }

        private void OnUpdatePlayerHealth(HealthData healthData)
        {
            UpdateHealth(healthData.CurrentHealth, healthData.MaxHealth);
        }

        private void OnRenderImage(RenderTexture src, RenderTexture dest)
        {
            Graphics.Blit(src, dest, mat);
        }

        public void UpdateHealth(int currentHealth, int maxHealth)
        {
            // The ratio runs from 0 at zero health to 1 at full health, and Lerp clamps it to that
            // range. At half health the opacity is 1.0, the scale is 0.75 and the colour is midway
            // between the red and green tints.
            var healthCoefficient = (float)currentHealth / maxHealth;
            mat.SetFloat(Opacity, Mathf.Lerp(1.5f, 0.5f, healthCoefficient));
            mat.SetFloat(Scale, Mathf.Lerp(1f, 0.5f, healthCoefficient));
            mat.SetColor(BloodColor, Color.Lerp(slightRed, slightGreen, healthCoefficient));
        }
    }
}
