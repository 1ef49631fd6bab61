/*
 * Shows a fading notification popup for an unlock, a quest update, or a free title and
 * description. Each ActivatePrompt variant hides any prompt already showing, resets the icon
 * layout, fills text and icon, then reactivates, which restarts the fade from zero. Update runs
 * only while the popup is active, because DoActivate sets enabled. It fades in, holds, fades out,
 * then hides itself and invokes the hide callbacks. Callbacks fire only on that timed hide, not
 * when a new prompt cuts the current one short.
 */
using System;
using Quests;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Serialization;

namespace UI
{
    public class UnlockUI : ProtectedSingletonBehavior<UnlockUI>
    {
        public VerticalLayoutGroup verticalLayoutGroup;
        public CanvasGroup CanvasGroup;
        public TextMeshProUGUI TitleText;
        public TextMeshProUGUI DescriptionText;
        public Image IconImage;
        public Image IconWideImage;
        public GameObject CanvasRoot;
        
        /// <summary>
        /// Starts with an empty handler, so invoking it is valid even when no callback was added or
        /// all were removed.
        /// </summary>
        private event Action OnHideNotification = () => { };
        
        private bool fadingIn = false;
        private float currentFadeTime = 0;
        private const float FadeTime = 0.5f;
        private const float DisplayTime = 8;
        
        /// <summary>
        /// Timeline: alpha rises over the first 0.5 s and then stays at 1, since Mathf.Lerp clamps
        /// t. At about 8.5 s the timer resets to 0 for the fade-out, which lasts 0.5 s before the
        /// popup hides, about 9 s in all.
        /// </summary>
        private void Update()
        {
            currentFadeTime += Time.deltaTime;

            if (fadingIn)
            {
                CanvasGroup.alpha = Mathf.Lerp(0, 1, LerpFunctions.SmootherStep(currentFadeTime / FadeTime));
                
                if (currentFadeTime > DisplayTime + FadeTime)
                {
                    currentFadeTime = 0;
                    fadingIn = false;
                }
            }
            else
            {
                CanvasGroup.alpha = Mathf.Lerp(1, 0, LerpFunctions.SmootherStep(currentFadeTime/FadeTime));
                if (currentFadeTime > FadeTime)
                {
                    Activate(false);
                    OnHideNotification();
                }
            }
        }

        public static void Activate(bool activate)
        {
            if (Instance)
            {
                Instance.DoActivate(activate);
            }
        }

        /// <summary>
        /// Opening resets the timer and alpha and starts in the fade-in phase; closing only hides
        /// the canvas and stops Update.
        /// </summary>
        private void DoActivate(bool activate)
        {
            if (activate)
            {
                currentFadeTime = 0;
                CanvasGroup.alpha = 0;
                fadingIn = true;
            }
            
            CanvasRoot.SetActive(activate);
            enabled = activate;
        }

        public static void AddHideNotificationCallback(Action action)
        {
            if (Instance)
            {
                Instance.OnHideNotification += action;
            }
        }

        public static void RemoveHideNotificationCallback(Action action)
        {
            if (Instance)
            {
                Instance.OnHideNotification -= action;
            }
        }

        /// <summary>
        /// Restores the default child order and hides both icon frames; each prompt then shows only
        /// the frame it uses.
        /// </summary>
        private void ResetUI()
        {
            verticalLayoutGroup.reverseArrangement = false;
            IconImage.transform.parent.gameObject.SetActive(false);
            IconWideImage.transform.parent.gameObject.SetActive(false);
        }

        public static void ActivatePrompt(UnlockData unlockData)
        {
            if (Instance)
            {
                Instance.DoActivatePrompt(unlockData);
            }
        }

        private void DoActivatePrompt(UnlockData unlockData)
        {
            Activate(false);

            ResetUI();
            
            // A shared unlock that is already unlocked is displayed through its master unlock's
            // data instead.
            if (unlockData.SharedAndUnlocked())
            {
                unlockData = unlockData.MySharedUnlockData.MasterUnlock;
            }
            
            // The 'Unlocked!' suffix is left off only while a shared unlock is still locked.
            TitleText.text = unlockData.SharedButLocked() ? unlockData.GetName() : $"{unlockData.GetName()} Unlocked!";

            DescriptionText.text = unlockData.Description;
            // Area unlocks use the wide icon frame; all others use the square one.
            if (unlockData.MySpecialUnlock == UnlockData.SpecialUnlock.Area)
            {
                IconWideImage.sprite = unlockData.Icon;
                IconWideImage.transform.parent.gameObject.SetActive(true);
            }
            else
            {
                IconImage.sprite = unlockData.Icon;
                IconImage.transform.parent.gameObject.SetActive(true);
            }

            Activate(true);
        }

        public static void ActivatePrompt(string title, string description)
        {
            if (Instance)
            {
                Instance.DoActivatePrompt(title, description);
            }
        }

        /// <summary>
        /// A text-only prompt, so ResetUI leaves both icon frames hidden.
        /// </summary>
        private void DoActivatePrompt(string title, string description)
        {
            Activate(false);

            ResetUI();
            
            TitleText.text = title;
            DescriptionText.text = description;

            Activate(true);
        }

        public static void ActivatePrompt(QuestData questData)
        {
            if (Instance)
            {
                Instance.DoActivatePrompt(questData);
            }
        }
        
        private void DoActivatePrompt(QuestData questData)
        {
            Activate(false);
            
            ResetUI();
            
            DescriptionText.text = questData.GetTooltip(false) ?? "";
            IconImage.transform.parent.gameObject.SetActive(true);
            
            // Before completion, the title and icon come from the objective. Once the quest is
            // completed or returned, they come from the reward and the layout order is reversed.
            switch (questData.MyState)
            {
                case QuestData.QuestState.None:
                case QuestData.QuestState.Activated:
                case QuestData.QuestState.Started:
                case QuestData.QuestState.Failed:
                    TitleText.text = questData.MyObjective.DisplayName ?? "";
                    IconImage.sprite = questData.MyObjective.ObjectiveIcon;
                    break;
                case QuestData.QuestState.Completed:
                case QuestData.QuestState.Returned:
                    TitleText.text = questData.MyReward.name ?? "";
                    IconImage.sprite = questData.MyReward.RewardIcon;
                    
                    verticalLayoutGroup.reverseArrangement = true;
                    break;
            }

            Activate(true);
        }
    }
}
