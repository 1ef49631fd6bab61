/*
 * Drives the player's attack action. A press starts a hold timer; on release, the hold length,
 * ready combos, weapon type and player class choose a normal, heavy, thrust or whirlwind attack.
 * That choice is written to the animator and recorded as a combo action. Animation events from the
 * base class then switch weapon or bash hitboxes on and off and set powerStriking, which Update
 * reads to tint the weapon emission. Each frame, Update releases the attack, counts overpower
 * ticks during the hold, ends whirlwinds after their duration and drives hold-thrust and rapid
 * fire. ProcessCancel resets all per-attack state.
 */
using PlayerLogic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace PlayerActionLogic
{
    public class PlayerActionAttack : PlayerActionBase
    {
        protected override void ProcessTrigger()
        {
            // HeavyAttackReady and WhirlwindReady measure the hold from this timestamp; the
            // branches below may move it into the past.
            attackStartTimestamp = Time.time;

            // These are power strike shortcuts: a block-cancel window or a ready SinnersReprieve
            // or HalfMoon combo skips the heavy hold. The flag stays set until ProcessCancel and
            // also decides power striking in the active-frame events.
            fastPowerStrike =  Player.AllowBlockCancel
                               || PlayerCombos.ComboReady(PlayerCombos.SinnersReprieve, ComboAction.BaseActionType.Attack)
                               || PlayerCombos.ComboReady(PlayerCombos.HalfMoon, ComboAction.BaseActionType.Attack);
            // These are whirlwind shortcuts: a just-landed parry, a ready Hurricane or FullMoon
            // combo, or an active BladeDance ability.
            fastWhirlwind = Player.JustParried  
                            || PlayerCombos.ComboReady(PlayerCombos.Hurricane, ComboAction.BaseActionType.Attack)
                            || PlayerCombos.ComboReady(PlayerCombos.FullMoon, ComboAction.BaseActionType.Attack)
                            || Player.SpecialAbility.IsActive<SpecialAbilities.BladeDance>();

            UpdateAttackState(AttackState.ReadyingAttack);

            // Back-dating the start makes the hold already complete. Example: with a speed
            // multiplier of 1 the start moves 2 s back, so WhirlwindReady (needs 1.99 s) and
            // HeavyAttackReady (needs 0.74 s) are both true at once. ReleaseAttack checks
            // whirlwind first, but for the Stalker class WhirlwindReady stays false and the heavy
            // branch is taken.
            if (fastWhirlwind || PlayerCombos.ComboReady(PlayerCombos.WhirlingDervish, ComboAction.BaseActionType.Attack))
            {
                attackStartTimestamp -= SpeedModifiedDuration(WhirlwindBaseHoldTime);
            }
            else if (fastPowerStrike || PlayerCombos.ComboReady(PlayerCombos.HeavyMetal, ComboAction.BaseActionType.Attack) 
                                     || PlayerCombos.ComboReady(PlayerCombos.EyeOfTheStorm, ComboAction.BaseActionType.Attack)
                                     || PlayerCombos.ComboReady(PlayerCombos.BashSwing, ComboAction.BaseActionType.Attack)
                                     || PlayerCombos.ComboReady(PlayerCombos.WhirlwindSwing, ComboAction.BaseActionType.Attack))
            {
                // Only the heavy threshold is reached here, so ReleaseAttack takes its heavy
                // branch.
                attackStartTimestamp -= SpeedModifiedDuration(HeavyAttackBaseHoldTime);    
            }

            // If the button is already up, or was released while this action waited in the buffer,
            // the attack resolves at once as a quick release. attackStarted then stays false, so
            // Update does not release it a second time.
            if (!InputHeld || bufferedQuickRelease)
            {
                ReleaseAttack(true);
                return;
            }

            // Marks a hold in progress; Update calls ReleaseAttack(false) on the first frame the
            // input is no longer held.
            attackStarted = true;
        }

        /// <summary>
        /// Resets every per-attack flag and animator parameter so the next trigger starts clean.
        /// Nulling whirlwindParticles matters because DoWhirlwindSetup skips setup while it is set,
        /// and Update times the whirlwind from it.
        /// </summary>
        protected override void ProcessCancel()
        {
            if (whirlwindParticles != null)
            {
                whirlwindParticles.gameObject.SetActive(false);
                whirlwindParticles = null;
            }

            fastPowerStrike = false;
            fastWhirlwind = false;
            attackStarted = false;
            halfWhirlwind = false;
            holdThrustActivated = false;
            holdThrustTimer = 0f;
            UpdateWhirlwinding(false);
            UpdateThrusting(false);
            UpdateAttackState(AttackState.NotReady);
            // Removes the hold glow and clears the trails on both hands.
            PlayerWeaponController.SetEmission(null, false, -1f, false);
            PlayerWeaponController.ClearWeaponTrail(false, false);
            PlayerWeaponController.ClearWeaponTrail(true, false);
        }

        /// <summary>
        /// The base class calls this when an animation event opens a hitbox window. eventName picks
        /// which hitboxes turn on and whether they hit as a power strike, and powerStriking keeps
        /// that choice until ProcessEndActiveFrames.
        /// </summary>
        protected override void ProcessBeginActiveFrames(string eventName)
        {
            // Runs once per whirlwind, because the non-null particle check skips later events. The
            // duration timestamp is therefore taken at the first whirlwind event and is reset only
            // after ProcessCancel nulls the particles.
            void DoWhirlwindSetup()
            {
                if (whirlwindParticles)
                {
                    return;
                }

                whirlwindStartTimestamp = Time.time;
                whirlwindParticles = EffectsReferences.SetupWhirlwindEffect(halfWhirlwind);
            }
            
            switch (eventName)
            {
                case "Whirlwind":
                {
                    // Whirlwind events only count while the Start Whirlwind or Whirlwind state
                    // plays and is not blending to idle.
                    if (!AllowWhirlwindEvent)
                    {
                        break;
                    }

                    DoWhirlwindSetup();
            
                    // A half whirlwind (a short hold with a whirlwind weapon) swings both hands
                    // without power strike.
                    PlayerWeaponController.ActivateWeapon(true, false, !halfWhirlwind);
                    PlayerWeaponController.ActivateWeapon(true, true, !halfWhirlwind);
                    powerStriking = !halfWhirlwind;

                    break;
                }
                case "LeftWhirlwindPunch":
                {
                    if (!AllowWhirlwindEvent)
                    {
                        break;
                    }

                    DoWhirlwindSetup();
            
                    playerBashController.ActivateBash(true, false, true);
                    powerStriking = true;

                    break;
                }
                case "RightWhirlwindPunch":
                {
                    if (!AllowWhirlwindEvent)
                    {
                        break;
                    }
                    
                    DoWhirlwindSetup();
            
                    playerBashController.ActivateBash(true, true, true);
                    powerStriking = true;

                    break;
                }
                case "LeftWhirlwindSwing":
                {
                    if (!AllowWhirlwindEvent)
                    {
                        break;
                    }
                    
                    DoWhirlwindSetup();
            
                    PlayerWeaponController.ActivateWeapon(true, false, !halfWhirlwind);
                    powerStriking = !halfWhirlwind;

                    break;
                }
                case "RightWhirlwindSwing":
                {
                    if (!AllowWhirlwindEvent)
                    {
                        break;
                    }
                    
                    DoWhirlwindSetup();
            
                    PlayerWeaponController.ActivateWeapon(true, true, !halfWhirlwind);
                    powerStriking = !halfWhirlwind;

                    break;
                }
                case "Thrust":
                {
                    // The thrust is powered after a HeavyMetal or EyeOfTheStorm combo, or when a
                    // fast power strike comes with a thrusting weapon. A fast power strike with
                    // any other weapon became a normal swing in ReleaseAttack instead.
                    bool activePowerStrike = PlayerCombos.PriorityComboPerformed(PlayerCombos.HeavyMetal) 
                                             || PlayerCombos.PriorityComboPerformed(PlayerCombos.EyeOfTheStorm) 
                                             || (fastPowerStrike && PlayerWeaponController.UsingThrustingWeapon);
                    
                    // Unarmed thrusts hit with both fists through the bash controller instead of
                    // the weapon.
                    if (Unarmed)
                    {
                        playerBashController.ActivateBash(true, false, activePowerStrike);
                        playerBashController.ActivateBash(true, true, activePowerStrike);
                    }
                    else
                    {
                        PlayerWeaponController.ActivateWeapon(true, false, activePowerStrike, true);
                        PlayerWeaponController.ActivateWeapon(true, true, activePowerStrike, true);

                        if (PlayerCombos.PriorityComboPerformed(PlayerCombos.Spellweave))
                        {
                            Transform playerCamTransform = Player.PlayerCam.transform;
                            // The fireball spawns one unit in front of the camera along its
                            // facing.
                            ProcController.FireballProc(playerCamTransform.position + playerCamTransform.forward);
                        }
                    }

                    powerStriking = activePowerStrike;
                    
                    break;
                }
                case "HoldThrust":
                {
                    // The hold thrust opens its hitboxes only once per attack. holdThrustActivated
                    // is cleared only by ProcessCancel, and while it is set Update keeps calling
                    // UpdateRapidFire.
                    if (holdThrustActivated)
                    {
                        break;
                    }
                    
                    holdThrustActivated = true;
                    // Starts the rapid-fire timing; Update passes this field by reference so the
                    // controller can advance it.
                    rapidFireStartTimestamp = Time.time;

                    if (Unarmed)
                    {
                        playerBashController.ActivateBash(true, false, false, true, true);
                        playerBashController.ActivateBash(true, true, false, true, true);
                    }
                    else
                    {
                        PlayerWeaponController.ActivateWeapon(true, false, false, true, true);
                        PlayerWeaponController.ActivateWeapon(true, true, false, true, true);
                    }
                    
                    RequestClearSelfBuffer();

                    break;
                }
                case "LeftPunch":
                {
                    // Single-hand punches and swings are powered only by a fast power strike, and
                    // the side comes from the event name.
                    playerBashController.ActivateBash(true, false, fastPowerStrike);
                    powerStriking = fastPowerStrike;
                    break;
                }
                case "RightPunch":
                {
                    playerBashController.ActivateBash(true, true, fastPowerStrike);
                    powerStriking = fastPowerStrike;
                    break;
                }
                case "LeftSwing":
                {
                    PlayerWeaponController.ActivateWeapon(true, false, fastPowerStrike);
                    powerStriking = fastPowerStrike;
                    break;
                }
                case "RightSwing":
                {
                    PlayerWeaponController.ActivateWeapon(true, true, fastPowerStrike);
                    powerStriking = fastPowerStrike;
                    break;
                }
                case "HeavyPunch":
                {
                    playerBashController.ActivateBash(true, false, true);
                    playerBashController.ActivateBash(true, true, true);
                    powerStriking = true;
                    break;
                }
                default:
                {
                    // Any other event name, including HeavyAttack, swings both weapon hands. Only
                    // HeavyAttack or a fast power strike makes it a power strike.
                    bool powerStrike = eventName == "HeavyAttack" || fastPowerStrike;
                    PlayerWeaponController.ActivateWeapon(true, false, powerStrike);
                    PlayerWeaponController.ActivateWeapon(true, true, powerStrike);
                    powerStriking = powerStrike;
                    break;
                }
            }
        }

        /// <summary>
        /// Mirrors ProcessBeginActiveFrames. Single-side events close only that side; every other
        /// event closes weapon and bash hitboxes on both hands, which covers the whirlwind, thrust
        /// and heavy events.
        /// </summary>
        protected override void ProcessEndActiveFrames(string eventName)
        {
            switch (eventName)
            {
                case "LeftPunch":
                {
                    playerBashController.ActivateBash(false);
                    break;
                }
                case "RightPunch":
                {
                    playerBashController.ActivateBash(false, true);
                    break;
                }
                case "LeftSwing":
                {
                    PlayerWeaponController.ActivateWeapon(false);
                    break;
                }
                case "RightSwing":
                {
                    PlayerWeaponController.ActivateWeapon(false, true);
                    break;
                }
                default:
                {
                    PlayerWeaponController.ActivateWeapon(false);
                    PlayerWeaponController.ActivateWeapon(false, true);
                    playerBashController.ActivateBash(false);
                    playerBashController.ActivateBash(false, true);
                    break;
                }
            }
            // Cleared after every window, so Update stops the power-swing glow and
            // IgnoreWeaponSpeed goes back to its spell-weapon rule.
            powerStriking = false;
        }

        /// <summary>
        /// Handles animation events that are not hitbox windows: clearing the trails on both hands
        /// and casting a spell.
        /// </summary>
        protected override void OnPerformAction(string eventName)
        {
            switch (eventName)
            {
                case "ClearWeaponTrail":
                {
                    PlayerWeaponController.ClearWeaponTrail(true, true);
                    PlayerWeaponController.ClearWeaponTrail(false, true);
                    break;
                }
                case "CastSpell":
                {
                    PlayerWeaponController.CastSpell();
                    break;
                }
            }
        }

        protected override void ProcessBufferCleared()
        {
            // Drops a release recorded while buffered, so a trigger from a later press is not
            // turned into a quick release.
            bufferedQuickRelease = false;
        }

        /// <summary>
        /// Picks the attack that follows a hold, in this priority order: whirlwind hold, heavy
        /// hold, thrust (thrusting weapon, KickThrust or GodHand combo), half whirlwind for
        /// whirlwind weapons, then a normal swing. The result goes to Attack State and becomes the
        /// SubAction of the recorded Attack combo action. quickRelease is true only from
        /// ProcessTrigger; then normal swings and fast whirlwinds start with Animator.Play.
        /// </summary>
        private void ReleaseAttack(bool quickRelease)
        {
            ComboAction attackComboAction = new ComboAction { BaseAction = ComboAction.BaseActionType.Attack };
            
            void DoNormalAttack()
            {
                UpdateAttackState(useSecondaryAttack ? AttackState.SecondaryAttackReady : AttackState.PrimaryAttackReady);
                if (quickRelease)
                {
                    Animator.Play(useSecondaryAttack ? "Secondary Attack" : "Primary Attack");
                }
                // Alternates swings: consecutive normal attacks give Primary, Secondary, Primary,
                // and so on.
                useSecondaryAttack = !useSecondaryAttack;
                attackComboAction.SubAction = ComboAction.SubActionType.Normal;
            }

            void DoThrust()
            {
                UpdateAttackState(AttackState.ThrustReady);
                attackComboAction.SubAction = ComboAction.SubActionType.Thrust;
            }
            
            if (WhirlwindReady)
            {
                UpdateWhirlwinding(true);
                if (fastWhirlwind)
                {
                    Animator.Play("Whirlwind");
                }
                attackComboAction.SubAction = ComboAction.SubActionType.Whirlwind;
            }
            else if (HeavyAttackReady)
            {
                // After a full heavy hold, a ready HeavyMetal or EyeOfTheStorm combo turns it into
                // a thrust. A fast power strike becomes a thrust or a normal swing depending on
                // the weapon, and its swing events are powered because fastPowerStrike is still
                // set.
                if (PlayerCombos.ComboReady(PlayerCombos.HeavyMetal, ComboAction.BaseActionType.Attack) 
                         || PlayerCombos.ComboReady(PlayerCombos.EyeOfTheStorm, ComboAction.BaseActionType.Attack))
                {
                    DoThrust();
                }
                else if (fastPowerStrike)
                {
                    if (PlayerWeaponController.UsingThrustingWeapon)
                    {
                        DoThrust();
                    }
                    else
                    {
                        DoNormalAttack();
                    }
                }
                else
                {
                    // A plain heavy hold; the HeavyAttack event then powers the default two-hand
                    // swing.
                    UpdateAttackState(AttackState.HeavyAttackReady);
                    attackComboAction.SubAction = ComboAction.SubActionType.Normal;
                }
            }
            else if (PlayerWeaponController.UsingThrustingWeapon || PlayerCombos.ComboReady(PlayerCombos.KickThrust, ComboAction.BaseActionType.Attack)
                     || PlayerCombos.ComboReady(PlayerCombos.GodHand, ComboAction.BaseActionType.Attack))
            {
                DoThrust();
            }
            else if (PlayerWeaponController.UsingWhirlwindWeapon)
            {
                UpdateWhirlwinding(true);
                // A short hold with a whirlwind weapon gives a half whirlwind: no power strike in
                // its events and half the duration in Update.
                halfWhirlwind = true;
                attackComboAction.SubAction = ComboAction.SubActionType.Whirlwind;
            }
            else
            {
                DoNormalAttack();
            }

            // Ends the hold so Update does not release again, and removes the hold glow.
            attackStarted = false;
            PlayerWeaponController.SetEmission(null, false, -1f, false);

            PlayerCombos.AddComboAction(attackComboAction);

            // The combo action is added first, so a FullMoon or Hurricane completed by this attack
            // resets the combo chain.
            if (PlayerCombos.PriorityComboPerformed(PlayerCombos.FullMoon) 
                || PlayerCombos.PriorityComboPerformed(PlayerCombos.Hurricane))
            {
                PlayerCombos.ClearComboActions();
            }
        }

        private void UpdateAttackState(AttackState attackState)
        {
            Animator.SetInteger(AttackStateHash, (int) attackState);
        }

        private void UpdateWhirlwinding(bool whirlwinding)
        {
            Animator.SetBool(WhirlwindingHash, whirlwinding);
        }

        private void UpdateThrusting(bool thrusting)
        {
            Animator.SetBool(ThrustingHash, thrusting);
        }

        /// <summary>
        /// Each value is written to the Attack State parameter as its position, so reordering
        /// changes the integer the animator receives. NotReady is 0, and Active counts any larger
        /// value as active.
        /// </summary>
        private enum AttackState
        {
            NotReady,
            ReadyingAttack,
            ReadyingWhirlwind,
            PrimaryAttackReady,
            SecondaryAttackReady,
            HeavyAttackReady,
            ThrustReady
        }
        
        
        
        private bool attackStarted = false;
        /// <summary>
        /// Set in Update when the input is released while this action is buffered; ProcessTrigger
        /// reads it to release at once.
        /// </summary>
        private bool bufferedQuickRelease = false;
        private bool useSecondaryAttack = false;
        private bool holdThrustActivated = false;
        private bool halfWhirlwind = false;
        private bool fastPowerStrike = false;
        private bool fastWhirlwind = false;
        /// <summary>
        /// True from the start of a powered hitbox window to its end; it drives the glow in Update
        /// and IgnoreWeaponSpeed.
        /// </summary>
        private bool powerStriking;
        /// <summary>
        /// Counts overpower ticks during one readying hold. Every second tick triggers a parry
        /// stun, and leaving the hold resets it to 0.
        /// </summary>
        private int overpowers = 0;
        
        private float attackStartTimestamp = 0f;
        private float whirlwindStartTimestamp = 0f;
        /// <summary>
        /// Unscaled seconds the input has been held with PinsAndNeedles unlocked; above 0.1 s it
        /// sets Thrusting.
        /// </summary>
        private float startHoldThrustTimer = 0f;
        /// <summary>
        /// Scaled seconds spent in Hold Thrust; past 2.5 s, Thrusting is forced false.
        /// </summary>
        private float holdThrustTimer = 0f;
        private float rapidFireStartTimestamp = 0f;
        private float overpowerStartTimestamp = 0f;
        
        private ParticleSystem whirlwindParticles;

        private PlayerBashController playerBashController;
        
        private const float StartHoldThrustThreshold = 0.1f;
        private const float HeavyAttackBaseHoldTime = 0.75f;
        private const float WhirlwindBaseHoldTime = 2f;
        private const float WhirlwindBaseDuration = 2.5f;
        private const float HoldThrustMaxDuration = 2.5f;
        /// <summary>
        /// Slack subtracted from both hold thresholds, so a start back-dated by exactly the
        /// threshold still reads as ready when the float subtraction lands just under it.
        /// </summary>
        private const float ReadyTolerance = 0.01f;

        
        private static readonly int AttackStateHash = Animator.StringToHash("Attack State");
        private static readonly int ThrustingHash = Animator.StringToHash("Thrusting");
        private static readonly int WhirlwindingHash = Animator.StringToHash("Whirlwinding");

        public bool InWhirlwind => InAnimation("Whirlwind");
        
        /// <summary>
        /// These states make base.Active true. The readying states are not listed; Active covers
        /// them through the Attack State integer.
        /// </summary>
        public override string[] AnimationNames { get; } = {
            "Primary Attack",
            "Secondary Attack",
            "Heavy Attack",
            "Start Whirlwind",
            "Whirlwind",
            "Thrust",
            "Hold Thrust",
            "End Thrust"
        };
        
        public PlayerActionAttack(Animator animator, InputActionReference inputActionReference, 
                                   PlayerBashController playerBashController) 
            : base(animator, inputActionReference)
        {
            this.playerBashController = playerBashController;
        }

        public override bool Active => base.Active || Animator.GetInteger(AttackStateHash) > 0;

        public override bool AllowHoldBuffer => true;

        /// <summary>
        /// Lets this attack cancel its own active frames only while a DoubleStrike combo is ready.
        /// </summary>
        public override bool AllowSelfActiveFrameCancel => PlayerCombos.ComboReady(PlayerCombos.DoubleStrike, ComboAction.BaseActionType.Attack);
        
        /// <summary>
        /// Spell weapons normally ignore weapon speed, but a power strike uses it.
        /// </summary>
        public override bool IgnoreWeaponSpeed => PlayerWeaponController.UsingSpellWeapon && !powerStriking;

        public bool HoldingThrust => InAnimation("Hold Thrust");

        public bool ReadyingAttack => InAnimation("Ready Attack") || InAnimation("Ready Whirlwind");
        
        private static bool Unarmed => !PlayerWeaponController.EquippedWeaponContainer.Equipped;

        private bool HeavyAttackReady => Time.time - attackStartTimestamp >= SpeedModifiedDuration(HeavyAttackBaseHoldTime) - ReadyTolerance;
        /// <summary>
        /// For the Stalker class this is never true, so its long holds take the heavy branch in
        /// ReleaseAttack.
        /// </summary>
        private bool WhirlwindReady => Time.time - attackStartTimestamp >= SpeedModifiedDuration(WhirlwindBaseHoldTime) - ReadyTolerance
                                        && Global.PlayerClass.MyType != PlayerClassData.PlayerClassType.Stalker;
        
        /// <summary>
        /// Scales a base hold time by a multiplier from the player's converted speed stat. Both
        /// thresholds and the back-dating in ProcessTrigger go through this method, so they stay
        /// consistent with each other.
        /// </summary>
        private static float SpeedModifiedDuration(float baseSpeed) =>
            baseSpeed * MathFormulas.InverseAdditivePercentMultiplier(Player.PlayerStats.SpeedConverted);

        private bool AllowWhirlwindEvent => InAnimation("Start Whirlwind") || InAnimation("Whirlwind");
        
        public override void Update()
        {
            // A normal release: the animator leaves its readying state through the Attack State
            // value set by ReleaseAttack.
            if (attackStarted && !InputHeld)
            {
                ReleaseAttack(false);
            }

            if (InputHeld && ReadyingAttack)
            {
                // The weapon glows at 0.5 intensity once a heavy or whirlwind release is
                // available.
                if (HeavyAttackReady || WhirlwindReady)
                {
                    PlayerWeaponController.SetEmission(GlobalColorData.PowerSwingColor, true, 0.5f, true);
                }
                
                if (WhirlwindReady)
                {
                    UpdateAttackState(AttackState.ReadyingWhirlwind);
                }

                // The Overpower perk's PercentValue is used as a period in seconds. Example: with
                // 0.5, ticks fall just after 0.5 s, 1.0 s and 1.5 s into the readying hold, and
                // the second tick (1.0 s) also triggers a parry stun.
                if (Player.HasPermanentPerkType(PerkDataPermanent.PermanentPerkType.Overpower))
                {
                    float overpowerTime = Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.Overpower).PercentValue;

                    if (Time.time - overpowerStartTimestamp > overpowerTime)
                    {
                        ComboIndicator.AddOverpowerBonus();
                        overpowerStartTimestamp = Time.time;
                        overpowers++;

                        if (overpowers % 2 == 0)
                        {
                            ProcController.ParryStun();
                        }
                    }
                }
            }
            else
            {
                // Outside the readying hold, the weapon shows full glow right after a block, the
                // power-swing glow during powered windows (0.66 strength unarmed), or otherwise
                // its infusion emission.
                if (Player.JustBlocked)
                {
                    PlayerWeaponController.SetEmission(GlobalColorData.PowerSwingColor, true, 1f, true);
                }
                else if (powerStriking)
                {
                    PlayerWeaponController.SetEmission(GlobalColorData.PowerSwingColor * (Unarmed ? 0.66f : 1), true, 1f, true);
                }
                else
                {
                    PlayerWeaponController.UpdateWeaponInfusionEmission();
                }

                // The overpower timer restarts on every non-readying frame, so the first tick
                // comes a full period after readying begins.
                overpowers = 0;
                overpowerStartTimestamp = Time.time;
            }

            // A whirlwind lasts 2.5 s times the Juggernaut perk's secondary value, halved for a
            // half whirlwind. Example: with a value of 1.2, a full whirlwind lasts 3 s and a half
            // one 1.5 s, counted from the first whirlwind event.
            float juggernautModifier = Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.Juggernaut).SecondaryPercentValue;
            float baseWhirlwindDuration = WhirlwindBaseDuration * juggernautModifier * (halfWhirlwind ? 0.5f : 1f);
            
            // Only the Whirlwinding flag is dropped here; the particles stay referenced until
            // ProcessCancel, so this check keeps passing every frame after the duration ends.
            if (whirlwindParticles && Time.time - whirlwindStartTimestamp > baseWhirlwindDuration)
            {
                UpdateWhirlwinding(false);
            }

            // Unscaled time keeps a slowed time scale from delaying the hold-thrust start.
            if (InputHeld && UnlockState.PinsAndNeedlesUnlocked)
            {
                startHoldThrustTimer += Time.unscaledDeltaTime;
            }
            else
            {
                startHoldThrustTimer = 0f;
            }

            // Thrusting turns on after 0.1 s of hold and turns off once Hold Thrust has run more
            // than 2.5 s, even if the input is still held.
            bool thrusting = startHoldThrustTimer > StartHoldThrustThreshold;

            if (HoldingThrust)
            {
                holdThrustTimer += Time.deltaTime;

                if (holdThrustTimer > HoldThrustMaxDuration)
                {
                    thrusting = false;
                }
            }
            else
            {
                holdThrustTimer = 0f;
            }
            
            UpdateThrusting(thrusting);

            // After the hold thrust opens its hitboxes, the controller for the current arm type
            // drives repeated hits and advances the timestamp through ref.
            if (holdThrustActivated)
            {
                if (Unarmed)
                {
                    playerBashController.UpdateRapidFire(ref rapidFireStartTimestamp);
                }
                else
                {
                    PlayerWeaponController.UpdateRapidFire(ref rapidFireStartTimestamp);
                }
            }

            // Once a named attack animation plays, Attack State returns to NotReady, and from then
            // on Active depends on those animation names alone.
            if (base.Active)
            {
                UpdateAttackState(AttackState.NotReady);
            }

            // A release while waiting in the buffer is remembered, so ProcessTrigger
            // quick-releases instead of starting a hold.
            if (Buffered && InputReleased)
            {
                bufferedQuickRelease = true;
            }
        }
    }
}
