/*
 * Mirrors the player's special ability on its HUD button each frame. The ability's state chooses
 * the look: when it is ready, the timers are hidden, the ready objects are shown and the group is
 * fully opaque; while it is triggered or cooling down, the group is dimmed and a radial bar and
 * seconds counter show progress. The previous state is kept between frames so the ready sound
 * plays only on the change into Ready.
 */
using PlayerLogic;
using SpecialAbilities;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class SpecialAbilityUI : MonoBehaviour
    {
        public Image Icon;
        public Image ActivationRadialBar;
        public TextMeshProUGUI TimerText;
        public CanvasGroup ActiveCanvasGroup;
        public ParticleSystem CooldownReadyParticles;
        public UnityEngine.AudioSource CooldownReadyAudioSource;

        public GameObject[] CooldownReadyObjects;

        public Color TriggeredColor;

        private SpecialAbility.AbilityState lastAbilityState;
        private int lastSecondsRounded = -1;

        private const float ActiveAlpha = 0.05f;

        void Start()
        {
            Icon.sprite = PlayerLogic.Player.SpecialAbility.Data.Icon;
            var psMain = CooldownReadyParticles.main;
            psMain.startColor = TriggeredColor;
            // Starting as Ready means no ready sound plays on the first frame if the ability is
            // already ready.
            lastAbilityState = SpecialAbility.AbilityState.Ready;
        }

        private void Update()
        {
            var specialAbility = PlayerLogic.Player.SpecialAbility;

            switch (specialAbility.MyState)
            {
                case SpecialAbility.AbilityState.Ready:
                    // The sound is also held back while the player is dead.
                    if (lastAbilityState != specialAbility.MyState && !PlayerLogic.Player.IsDead)
                    {
                        CooldownReadyAudioSource.Play();
                    }
                    TimerText.gameObject.SetActive(false);
                    ActivationRadialBar.gameObject.SetActive(false);

                    ActivateCooldownReadyObjects(true);
                    ActiveCanvasGroup.alpha = 1f;
                    // Clearing the cached second forces SetTimerText to write the text the next
                    // time a timer is shown.
                    lastSecondsRounded = -1;
                    break;

                case SpecialAbility.AbilityState.Triggered:
                    {
                        SetActiveState();
                        SetTimerText(specialAbility.GetRemainingDuration());
                        TimerText.color = TriggeredColor;
                        ActivationRadialBar.color = TriggeredColor;
                        // The bar fills as the ratio falls: a ratio of 0.25 gives a fill of 0.75.
                        ActivationRadialBar.fillAmount = 1 - specialAbility.GetDurationRatio();

                        ActivationRadialBar.gameObject.SetActive(true);
                    }
                    break;

                case SpecialAbility.AbilityState.OnCooldown:
                    {
                        SetActiveState();

                        SetTimerText(specialAbility.GetRemainingCooldown());
                        TimerText.color = Color.white;
                        ActivationRadialBar.color = Color.grey;
                        ActivationRadialBar.fillAmount = 1 - specialAbility.GetCooldownRatio();

                        ActivationRadialBar.gameObject.SetActive(true);
                    }
                    break;
            }

            lastAbilityState = specialAbility.MyState;
        }

        void SetTimerText(float seconds)
        {
            // Rounds up, so 0.4 seconds left still shows 1. The text is reassigned only when the
            // whole number changes.
            int secondsRounded = Mathf.CeilToInt(seconds);
            if (lastSecondsRounded != secondsRounded)
            {
                TimerText.text = $"{secondsRounded}";
            }

            lastSecondsRounded = secondsRounded;
        }

        void SetActiveState()
        {
            TimerText.gameObject.SetActive(true);
            ActiveCanvasGroup.alpha = ActiveAlpha;
            ActivateCooldownReadyObjects(false);
        }

        void ActivateCooldownReadyObjects(bool activate)
        {
            foreach (GameObject cooldownReadyObject in CooldownReadyObjects)
            {
                cooldownReadyObject.SetActive(activate);
            }
        }
    }
}
