/*
 * Runs a HUD combo meter. Player actions such as combo sequences, kills, blocks, parries, weapon
 * swaps, ability use and overpower add points to a 0–100 fill, and each full meter raises the
 * combo level and grants the reward set up for that level. Player combo events arrive through
 * handlers subscribed in ProcessAwake and removed in ProcessDestroy. Other code calls the static
 * Add*Bonus and ResetComboTimer methods, which pass through to the singleton and do nothing when
 * there is none. A timer counts up from 0, with -1 meaning idle, and Update clears all progress
 * once it passes the current reset time. A fill that starts from idle uses a short timer that
 * holds the meter below 100 until ResetComboTimer switches to the full timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

public class ComboIndicator : ProtectedSingletonBehavior<ComboIndicator>
{
    public Sprite SwapWeaponIcon;
    public Sprite BlockIcon;
    public Sprite ParryIcon;
    public Sprite TrapIcon;
    public Sprite  KillIcon;

    public Image[] ColorDynamicImages;

    public TextMeshProUGUI ComboLevelText;
    public TextMeshProUGUI BonusText;
    public TextMeshProUGUI ComboRewardMultiplierText;
    public TextMeshProUGUI ComboFillText;

    public Image CenterFill;
    public Image DurationFill;
    public Image BonusIcon;
    public Image RewardIcon;

    public GameObject Root;
    public GameObject ComboRewardRoot;
    public GameObject ComboRewardMultiplierBackground;

    public Coffee.UIExtensions.UIParticle ComboLevelEffect;

    /// <summary>
    /// Each entry pairs a CombosExecuted level with a reward type and a preview sprite. The largest
    /// CombosExecuted becomes the length of one reward cycle.
    /// </summary>
    public ComboReward[] ComboRewards;

    public RectTransform RewardTargetRect;
    public float RewardCameraOffset = 0.1f;

    private float ComboFill { get; set; }
    private int ComboLevel { get; set; }

    /// <summary>
    /// True while the combo was started by FillComboMeter from idle. In that state the meter cannot
    /// level up and the reward preview stays hidden.
    /// </summary>
    private bool useShortComboTimer;
    /// <summary>
    /// Names of recent bonuses, oldest first. SetBonus trims it at MaxTrackedBonuses, so at most
    /// three names remain.
    /// </summary>
    private readonly List<string> trackedBonuses = new List<string>();
    /// <summary>
    /// Stays -1 until FillComboMeter first computes it as the largest CombosExecuted in
    /// ComboRewards.
    /// </summary>
    private int maxComboRewardLevel = -1;
    /// <summary>
    /// Seconds elapsed toward a reset, or -1 when no combo is running.
    /// </summary>
    private float resetComboTimer = -1;

    private const int MaxTrackedBonuses = 4;
    private const float BaseComboResetTime = 5;

    /// <summary>
    /// Kill streak used as the kill multiplier (1 to 4). Any tracked bonus sets it back to 0.
    /// </summary>
    private int consecutiveKills;

    public static int GetComboLevel()
    {
        // Returns 0 when no instance exists.
        return Instance ? Instance.ComboLevel : 0;
    }

    public static bool Active => Instance && Instance.Root.activeInHierarchy;

    protected override void ProcessAwake()
    {
        // Hides the meter until the first points arrive.
        Activate(false);

        PlayerLogic.PlayerCombos.AddComboActionEvent += OnAddComboAction;
        PlayerLogic.PlayerCombos.ClearComboActionsEvent += OnClearComboActions;
    }

    protected override void ProcessDestroy()
    {
        PlayerLogic.PlayerCombos.AddComboActionEvent -= OnAddComboAction;
        PlayerLogic.PlayerCombos.ClearComboActionsEvent -= OnClearComboActions;
    }

    private void Update()
    {
        if (resetComboTimer > -1)
        {
            var comboResetTime = GetComboResetTime();

            // Remaining fraction of the timer. For example, 1s elapsed of 5s gives 0.8.
            var durationFill = 1 - resetComboTimer / comboResetTime;
            DurationFill.fillAmount = durationFill;
            ComboObjectiveHUD.SetDurationFill(durationFill);

            // Once time runs out, level, fill, tracked bonuses and kill streak all reset and the
            // meter hides.
            if (resetComboTimer > comboResetTime)
            {
                ComboFill = 0;
                ComboLevel = 0;
                Activate(false);
                ComboObjectiveHUD.ResetCombosExecuted();
                resetComboTimer = -1;
                trackedBonuses.Clear();
                consecutiveKills = 0;
                return;
            }

            // While the Awaken ability is active the full timer is frozen, but the short timer
            // still runs.
            if (!PlayerLogic.Player.SpecialAbility.IsActive<SpecialAbilities.Awaken>() || useShortComboTimer)
            {
                resetComboTimer += Time.deltaTime;
            }
        }
    }

    /// <summary>
    /// Uses the multiplier of the next level, so the window shrinks with each cycle. With a cycle
    /// length of 5 and no perk, levels 0–4 get 5s, levels 5–9 get 2.5s and higher levels get about
    /// 1.67s. While maxComboRewardLevel is still -1 the quotient is negative and clamps to 1, which
    /// gives 5s.
    /// </summary>
    private float GetComboResetTime()
    {
        var rewardMultiplier = GetRewardMultiplier(ComboLevel + 1);

        var resetTime = BaseComboResetTime / rewardMultiplier;
        if (PlayerLogic.Player.HasPermanentPerkType(PerkDataPermanent.PermanentPerkType.ComboMastery))
        {
            resetTime *= Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.ComboMastery).SecondaryPercentValue;
        }

        return resetTime;
    }

    private void Activate(bool activate)
    {
        Root.SetActive(activate);
    }

    public static void ResetComboTimer()
    {
        if (Instance)
        {
            Instance.DoResetComboTimer();
        }
    }
    
    private void DoResetComboTimer()
    {
        // Restarts the countdown and switches to the full timer. This also lets
        // RefreshComboRewardRoot show the reward preview again.
        resetComboTimer = 0;
        useShortComboTimer = false;

        RefreshComboRewardRoot();
    }

    public static void AddAbilityBonus(float amount)
    {
        if (Instance)
        {
            Instance.DoAddAbilityBonus(amount);
        }
    }

    private void DoAddAbilityBonus(float amount)
    {
        // The ability's data name is the bonus key, so using the same ability again soon after
        // gives fewer points.
        var bonusText = PlayerLogic.Player.SpecialAbility.Data.name;
        var multiplier = GetBonusMultiplier(bonusText);
        
        FillComboMeter(amount * multiplier);
        SetBonus(bonusText, PlayerLogic.Player.SpecialAbility.Data.Icon, multiplier);
    }

    public static void AddSwapWeaponBonus()
    {
        if (Instance)
        {
            Instance.DoAddSwapWeaponBonus();
        }
    }

    private void DoAddSwapWeaponBonus()
    {
        var multiplier = GetBonusMultiplier("Swap Weapon");
        
        // Base points are 15 for a swap, 20 for overpower, 10 for a block and 50 for a parry. Each
        // is scaled down by repetition: a parry with "Parry" tracked twice gives 50 × 1/3 ≈ 16.7.
        FillComboMeter(15 * multiplier);
        SetBonus("Swap Weapon", SwapWeaponIcon, multiplier);
    }

    public static void AddOverpowerBonus()
    {
        if (Instance)
        {
            Instance.DoAddOverpowerBonus();
        }
    }

    private void DoAddOverpowerBonus()
    {
        var multiplier = GetBonusMultiplier("Overpower");

        FillComboMeter(20 * multiplier);
        SetBonus("Overpower", Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.Overpower).Icon, multiplier);
    }
    
    public static void AddBlockBonus()
    {
        if (Instance)
        {
            Instance.DoAddBlockBonus();
        }
    }

    private void DoAddBlockBonus()
    {
        var multiplier = GetBonusMultiplier("Block");
        
        FillComboMeter(10 * multiplier);
        SetBonus("Block", BlockIcon, multiplier);
    }

    public static void AddParryBonus()
    {
        if (Instance)
        {
            Instance.DoAddParryBonus();
        }
    }

    private void DoAddParryBonus()
    {
        var multiplier = GetBonusMultiplier("Parry");
        
        FillComboMeter(50 * multiplier);
        SetBonus("Parry", ParryIcon, multiplier);
    }

    public static void AddKillBonus(int amount, bool trapKill = false)
    {
        if (Instance)
        {
            Instance.DoAddKillBonus(amount, trapKill);
        }
    }

    private void DoAddKillBonus(int amount, bool trapKill)
    {
        // The streak grows by one per kill up to 4. For example, a third kill in a row with amount
        // 10 gives 30 points, and a trap kill doubles that to 60.
        consecutiveKills = Mathf.Clamp(consecutiveKills + 1, 1, MaxTrackedBonuses);
        var bonusMultiplier = (float)consecutiveKills;

        if (trapKill)
        {
            FillComboMeter(amount * 2 * bonusMultiplier);
            // Kills pass trackBonus false, so they neither fill trackedBonuses nor reset the kill
            // streak.
            SetBonus("Trap Kill", TrapIcon, bonusMultiplier, false);
            return;
        }

        FillComboMeter(amount * bonusMultiplier);
        SetBonus("Kill", KillIcon, bonusMultiplier, false);
    }

    private void SetBonus(string bonusText, Sprite icon, float bonusMultiplier, bool trackBonus = true)
    {
        // Whole multipliers print without decimals ("2x"), and fractions print with two
        // significant digits ("0.5x", "0.33x").
        BonusText.text = bonusText + $" <color=#D3D3D3>{(bonusMultiplier % 1 == 0 ? bonusMultiplier.ToString("F0") : bonusMultiplier.ToString("G2"))}x</color>";
        BonusIcon.sprite = icon;

        if (trackBonus)
        {
            trackedBonuses.Add(bonusText);

            // The list is trimmed after adding, so it holds at most MaxTrackedBonuses - 1 names.
            if (trackedBonuses.Count >= MaxTrackedBonuses)
            {
                trackedBonuses.RemoveAt(0);
            }
            
            consecutiveKills = 0;
        }
    }

    /// <summary>
    /// Ignores the action it is passed. Only the first combo for which PriorityComboPerformed is
    /// true is scored, because the flag blocks every later match.
    /// </summary>
    private void OnAddComboAction(PlayerLogic.ComboAction comboAction)
    {
        var priorityComboPerformed = false;

        foreach (var combo in PlayerLogic.PlayerCombos.AllCombos)
        {
            if (PlayerLogic.PlayerCombos.PriorityComboPerformed(combo) && !priorityComboPerformed)
            {
                var comboAmount = 0f;

                var comboActions = combo.GetFullComboSetup();

                for (var i = comboActions.Count - 1; i >= 0; i--)
                {
                    var action = comboActions[i];

                    var multipliers = 1f;
                    if (PlayerLogic.PlayerWeaponController.EquippedWeaponContainer.Equipped)
                    {
                        // && binds tighter than ||, so the spell-weapon check applies only to
                        // Bash. Attack always uses the main-hand weapon's force when a weapon is
                        // equipped.
                        if (action.BaseAction == PlayerLogic.ComboAction.BaseActionType.Attack
                            || action.BaseAction == PlayerLogic.ComboAction.BaseActionType.Bash
                            && !PlayerLogic.PlayerWeaponController.UsingSpellWeapon)
                        {
                            multipliers = PlayerLogic.PlayerWeaponController.EquippedWeaponContainer.WeaponPickUp.WeaponContentMainHand.HitData.Force;
                        }
                    }

                    // Each action is worth 10 × force, or 10 without a weapon. For example, three
                    // attacks with force 2 give 60 points before the repetition multiplier.
                    var forceMultiplier = 10 * multipliers;

                    comboAmount += forceMultiplier;
                }

                var bonusText = combo.name;
                var multiplier = GetBonusMultiplier(bonusText);
                FillComboMeter(comboAmount * multiplier);
                SetBonus(bonusText, combo.GetIcon(), multiplier);
                priorityComboPerformed = true;
            }
        }
    }

    /// <summary>
    /// Counts earlier uses of the name among trackedBonuses as n. By default it returns 1/(1+n): 1
    /// for a new name, 0.5 for one earlier use. With inverse false it returns 1+n.
    /// </summary>
    private float GetBonusMultiplier(string bonusName, bool inverse = true)
    {
        var multiplier = 1;
        
        foreach (var trackedBonus in trackedBonuses)
        {
            if (string.Equals(trackedBonus, bonusName))
            {
                multiplier += 1;
            }
        }

        return inverse ? 1f / multiplier : multiplier;
    }

    private void RefreshComboRewardRoot()
    {
        // The reward preview is hidden while the short timer runs or the graveyard is active.
        ComboRewardRoot.SetActive(!useShortComboTimer && !GraveyardController.Active);
    }

    private void FillComboMeter(float amount)
    {
        // Starting from idle at level 0 begins the short timer.
        if (resetComboTimer < 0 && ComboLevel < 1)
        {
            useShortComboTimer = true;
            resetComboTimer = 0;
        }

        //0 t0 1
        var resetTimer = resetComboTimer / GetComboResetTime();

        // Points are scaled by the ComboMastery perk's PercentValue, and the label shows the
        // floored result, for example 16.7 → "+16".
        var comboMasteryMultiplier = Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.ComboMastery).PercentValue;
        amount *= comboMasteryMultiplier;
        
        ComboFillText.text = $"+{Mathf.FloorToInt(amount)}";
        
        RefreshComboRewardRoot();

        // Wraps a level into 1..maxComboRewardLevel. With a cycle of 5, level 7 maps to 2 and
        // level 10 maps to 5, because a remainder of 0 maps to the cycle length.
        int GetComboEffectiveLevel(int bonus)
        {
            var comboLevel = (ComboLevel + bonus) % maxComboRewardLevel;
            return comboLevel == 0 ? maxComboRewardLevel : comboLevel;
        }

        void RewardVitalEssence()
        {
            PlayerLogic.Player.EatFood(10 /*vitalEssenceAmount*/, ResourceType.Health);
        }

        void RewardMagicEssence()
        {
            PlayerLogic.Player.EatFood(10 /*magicEssenceAmount*/, ResourceType.Mana);
        }

        void RewardStats()
        {
            StatUpgrade.ApplyStatBoostWithEffects();
        }

        // Treats the rect's position as a screen point, casts a camera ray through it and spawns
        // 100 food RewardCameraOffset along that ray.
        void RewardGoldEssence()
        {
            var playerCam = PlayerLogic.Player.PlayerCam;
            var targetPositon = RewardTargetRect.position;
            targetPositon.z = playerCam.nearClipPlane;

            FoodController.SpawnFood(playerCam.ScreenPointToRay(targetPositon).GetPoint(RewardCameraOffset), 100, null, true, true);
        }

        // Computed once, before the first use of GetComboEffectiveLevel below.
        if (maxComboRewardLevel < 0)
        {
            foreach (var reward in ComboRewards)
            {
                if (reward.CombosExecuted > maxComboRewardLevel)
                {
                    maxComboRewardLevel = reward.CombosExecuted;
                }
            }
        }

        // Under the short timer each fill replaces the previous one instead of adding to it.
        if (useShortComboTimer)
        {
            ComboFill = 0;
        }

        ComboFill += amount;

        if (useShortComboTimer && ComboFill >= 100)
        {
            // Holding the fill at 99 means the short timer can never level up. For example, 150
            // points become 99.
            ComboFill = 99;
        }

        // The meter shows only while there is fill or level progress.
        Activate(false);

        if (ComboFill > 0 || ComboLevel > 0)
        {
            Activate(true);
        }

        // For example, a fill of 250 gives two level-ups and leaves 50.
        var timesComboMeterIsFilled = Mathf.FloorToInt(ComboFill / 100);

        if (timesComboMeterIsFilled > 0)
        {
            SoundBridge.Hooks.ComboRewardSfx.Play();
        }
        
        ComboFill -= timesComboMeterIsFilled * 100;

        for (var i = 0; i < timesComboMeterIsFilled; i++)
        {
            ComboLevel++;

            var comboEffectiveLevel = GetComboEffectiveLevel(0);
            var rewardMultiplier = GetRewardMultiplier(ComboLevel) - 1;

            // The level effect and the 0.5s invincibility trigger once per call, even when several
            // levels are gained.
            if (i == 0)
            {
                ComboLevelEffect.Play();
                PlayerLogic.Player.MakeInvincible(0.5f);
            }

            if (PlayerLogic.Player.HasPerkType(PerkDataEquip.EquipPerkType.ManifestWeapon))
            {
                var playerTransform = PlayerLogic.Player.PlayerCam.transform;
                var position = playerTransform.position + playerTransform.forward;
                ProcController.ManifestWeaponSoulCleaveProc(position);
            }

            // Breaking here also skips ComboLevel++ for the rest of the batch, so while the
            // graveyard is active at most one level is gained per call and no reward is given.
            if (GraveyardController.Active)
            {
                break;
            }

            // Only the first reward matching the wrapped level is granted. An unknown reward type
            // throws.
            foreach (var reward in ComboRewards)
            {
                if (comboEffectiveLevel == reward.CombosExecuted)
                {
                    switch (reward.ComboCompletionReward)
                    {
                        case ComboReward.ComboRewardType.GoldEssence:
                            RewardGoldEssence();
                            // One reward is granted at once and rewardMultiplier more follow. With
                            // a cycle of 5, level 7 gives one repeat and level 12 gives two.
                            StartCoroutine(RewardMultiple(RewardGoldEssence, rewardMultiplier));
                            break;
                        case ComboReward.ComboRewardType.HealthPotion:
                            RewardVitalEssence();
                            StartCoroutine(RewardMultiple(RewardVitalEssence, rewardMultiplier));
                            break;
                        case ComboReward.ComboRewardType.WizardOil:
                            RewardMagicEssence();
                            StartCoroutine(RewardMultiple(RewardMagicEssence, rewardMultiplier));
                            break;
                        case ComboReward.ComboRewardType.StatUpgrade:
                            RewardStats();
                            StartCoroutine(RewardMultiple(RewardStats, rewardMultiplier));
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    break;
                }
            }
        }

        // Keeps the same elapsed fraction even though the reset time may have shrunk. For example,
        // 2.5s of 5s becomes 1.25s of 2.5s.
        resetComboTimer = GetComboResetTime() * resetTimer;

        var comboEffectiveLevelNext = GetComboEffectiveLevel(1);

        foreach (var reward in ComboRewards)
        {
            if (comboEffectiveLevelNext == reward.CombosExecuted)
            {
                RewardIcon.sprite = reward.RewardSprite;

                // The multiplier badge appears only from the second cycle on. With a cycle of 5 at
                // level 5, the next level 6 shows "x2".
                var showMultiplier = ComboLevel + 1 > maxComboRewardLevel;
                ComboRewardMultiplierBackground.SetActive(showMultiplier);
                ComboRewardMultiplierText.gameObject.SetActive(showMultiplier);
                ComboRewardMultiplierText.text = $"x{GetRewardMultiplier(ComboLevel + 1)}";
                break;
            }
        }

        CenterFill.fillAmount = ComboFill / 100;

        // The label shows the level being worked toward, not the current level.
        var levelText = $"{ComboLevel + 1}";

        ComboLevelText.transform.parent.gameObject.SetActive(!string.IsNullOrEmpty(levelText));
        ComboLevelText.text = levelText;
    }

    private int GetRewardMultiplier(int comboLevel)
    {
        // Multiplier per cycle, clamped to 1..3. With a cycle of 5, levels 1–5 give 1, 6–10 give 2
        // and 11 and above give 3.
        return Mathf.Clamp(Mathf.CeilToInt((float)comboLevel / maxComboRewardLevel), 1, 3);
    }
    
    private static IEnumerator RewardMultiple(Action rewardFunction, int repeats)
    {
        // Waits 0.5s of real time before each repeat, unaffected by time scale. A repeat count of
        // 0 or less grants nothing.
        var delay = new WaitForSecondsRealtime(0.5f);
        
        for (var i = 0; i < repeats; ++i)
        {
            yield return delay;
            rewardFunction?.Invoke();
        }
    }

    private void OnClearComboActions()
    {

    }
}
