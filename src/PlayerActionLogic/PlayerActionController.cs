/*
 * Drives the player's animator-based actions. It builds one instance of each action type at
 * startup. Each frame it scales the animator speed, resolves a single buffered action, and polls
 * the actions in list order to trigger, instant-trigger or buffer the first one whose input is
 * ready. The current action lives in lastPlayerAction and the queued one in bufferedPlayerAction;
 * InterruptActionTrigger is where an action becomes current, after the old one is cancelled and IK
 * and the animator are reset. Static accessors go through the singleton Instance and return null
 * or false when it is absent.
 */
using System.Collections.Generic;
using EnemyLogic;
using HitDetection;
using PlayerLogic;
using SideWeaponLogic;
using UnityEngine;
using UnityEngine.InputSystem;
using Object = System.Object;

namespace PlayerActionLogic
{
    /// <summary>
    /// Scene objects for the two potion models; PlayerActionDrink toggles a root to show a bottle
    /// and a fill to show whether it still holds liquid.
    /// </summary>
    [System.Serializable]
    public class PotionModelData
    {
        public GameObject HealthFlaskRoot;
        public GameObject HealthFlaskFill;
        public GameObject WizardOilRoot;
        public GameObject WizardOilFill;
    }

    // The primary controller for the Animator and associated player actions
    public class PlayerActionController : ProtectedSingletonBehavior<PlayerActionController> 
    {
        [SerializeField] private Animator ikAnimator;

        [SerializeField] private Hitbox kickHitbox;
        [SerializeField] private SfxGroup kickHitSfx;
        [SerializeField] private HitData kickHitData;
        
        [SerializeField] private StatusLogic.StatusReceiverSlow statusReceiverSlow;
        
        [SerializeField] private PlayerBashController playerBashController;
        
        [SerializeField] private InputActionReference kickInputActionReference;
        [SerializeField] private InputActionReference bashInputActionReference;
        [SerializeField] private InputActionReference attackInputActionReference;
        [SerializeField] private InputActionReference abilityInputActionReference;
        [SerializeField] private InputActionReference healthFlaskInputActionReference;
        [SerializeField] private InputActionReference wizardOilInputActionReference;
        [SerializeField] private InputActionReference blockInputActionReference;
        [SerializeField] private InputActionReference swapInputActionReference;

        [SerializeField] private InputActionReference unequipInputActionReference;
        [SerializeField] private InputActionReference equipSlot1InputActionReference;
        [SerializeField] private InputActionReference equipSlot2InputActionReference;

        [SerializeField] private PotionModelData potionModelData;
    
        /// <summary>
        /// Order sets polling priority: Update stops at the first ready action that is not instant,
        /// so earlier entries win when several inputs arrive in one frame.
        /// </summary>
        private List<PlayerActionBase> possibleActions = new List<PlayerActionBase>();

        private PlayerActionBase lastPlayerAction;
        /// <summary>
        /// At most one action waits here; BufferAction replaces it and ClearBuffer empties it, and
        /// each notifies the action involved.
        /// </summary>
        private PlayerActionBase bufferedPlayerAction;
 
        /// <summary>
        /// Time the current action was triggered, or -1 after CancelAction; it is compared with the
        /// buffer time to decide whether a buffered input fires.
        /// </summary>
        private float lastActionTimestamp;

        private float bufferedInputTimestamp;
        
        /// <summary>
        /// Unscaled seconds since the last frame that had a current action; once it passes
        /// TimeNotActingDuration, combos are cleared.
        /// </summary>
        private float timeNotActing;

        private const float BaseAnimatorSpeed = 1;

        private const float BufferedActionMinTime = 0.2f;
        /// <summary>
        /// Seconds a buffered input survives, while not held, before it is dropped.
        /// </summary>
        private const float BufferedInputMaxTime = 2;
        
        
        private const float TimeNotActingDuration = 0.5f;

        /// <summary>
        /// lastPlayerAction can still reference a finished action until Update clears it, so
        /// activity is judged by its Active flag.
        /// </summary>
        public static bool HasActiveAction
        {
            get => Instance && Instance.lastPlayerAction is {Active: true};
        }

        public static bool InWhirlwind
        {
            get
            {
                PlayerActionAttack attackAction = GetActiveAction<PlayerActionAttack>();
                return attackAction is {InWhirlwind: true };
            }
        }

        public static bool HasActiveFrame<T>() where T : PlayerActionBase
        {
            T found = GetActiveAction<T>();
            return found is { InActiveFrames: true };
        }
        
        public static bool HasActiveFrameBase
        {
            get
            {
                PlayerActionBase playerAction = GetActiveActionBase();
                return playerAction is { InActiveFrames: true };
            }
        }

        /// <summary>
        /// Returns null when no action is active or when the active one is not a T.
        /// </summary>
        public static T GetActiveAction<T>() where T : PlayerActionBase
        {
            return HasActiveAction ? Instance.lastPlayerAction as T : null;
        }
        
        public static PlayerActionBase GetActiveActionBase()
        {
            return HasActiveAction ? Instance.lastPlayerAction : null;
        }

        /// <summary>
        /// Guard flinch and guard break get no input reference; their TriggerReady is always false,
        /// so they start only through TriggerAction&lt;T&gt;.
        /// </summary>
        protected override void ProcessAwake()
        {
            possibleActions.Add(new PlayerActionGuardFlinch(ikAnimator, null));
            possibleActions.Add(new PlayerActionGuardBreak(ikAnimator, null));
            possibleActions.Add(new PlayerActionSwap(ikAnimator,swapInputActionReference,equipSlot1InputActionReference, equipSlot2InputActionReference, unequipInputActionReference));
            possibleActions.Add(new PlayerActionKick(ikAnimator, kickInputActionReference, kickHitbox, kickHitData, kickHitSfx));
            possibleActions.Add(new PlayerActionBash(ikAnimator,bashInputActionReference, playerBashController));
            possibleActions.Add(new PlayerActionAbility(ikAnimator,abilityInputActionReference, playerBashController));
            possibleActions.Add(new PlayerActionAttack(ikAnimator, attackInputActionReference, playerBashController));
            possibleActions.Add(new PlayerActionBlock(ikAnimator, blockInputActionReference));
            
            possibleActions.Add(new PlayerActionDrink(ikAnimator, healthFlaskInputActionReference, wizardOilInputActionReference, potionModelData));

            // Actions raise this static event to remove themselves from the buffer; ProcessDestroy
            // unsubscribes so a destroyed controller is no longer called.
            PlayerActionBase.RequestClearSelfBufferEvent += OnRequestClearSelfBuffer;
        }

        protected override void ProcessDestroy()
        {
            PlayerActionBase.RequestClearSelfBufferEvent -= OnRequestClearSelfBuffer;

            foreach (var playerAction in possibleActions)
            {
                playerAction.CleanUp();
            }
        }

        /// <summary>
        /// Both callers ensure lastPlayerAction is non-null. Take a current action in wind-up
        /// (neither in nor past its active frames), with no hit or block cancel, and a candidate
        /// that does not accept cancelling from it. The fallback returns false and the candidate
        /// stays buffered unless it is a block; once the active frames have ended, the same
        /// candidate passes.
        /// </summary>
        private bool AllowCancel(PlayerActionBase action)
        {
            bool IsSelf = action == lastPlayerAction;

            if (IsSelf && !lastPlayerAction.AllowSelfActiveFrameCancel)
            {
                return false;
            }
            
            // Must allow hit cancelling to cancel into a hit, unless self
            // Always allow block cancelling 
            if ((!Player.AllowHitCancel || IsSelf) && (!Player.AllowBlockCancel && !action.AllowCancelFromAction(lastPlayerAction)))
            {
                return AllowActiveFrameCancel();
            }
            
            // Interrupting is allowed only outside the active frames: during recovery after they
            // started, or for a block at any point before them.
            bool AllowActiveFrameCancel()
            {
                PlayerActionBase activeAction = lastPlayerAction;

                return activeAction is { InActiveFrames: false }
                       && (activeAction.ActiveFramesStarted || action is PlayerActionBlock);
            }

            return true;
        }

        private void Update()
        {
            // The current action has finished: Cancel lets it tidy up, and the animator returns to
            // base speed.
            if (!HasActiveAction)
            {
                lastPlayerAction?.Cancel();
                
                lastPlayerAction = null;
                ikAnimator.speed = BaseAnimatorSpeed;
            }
            else
            {
                var equipment = PlayerWeaponController.EquippedWeaponContainer;
                // Animator speed is a product of factors: for example, weapon 1.2 × stat 1.1 ×
                // slow 0.5 × whirlwind 1 gives 0.66. The EscapeArtist perk fixes the combined
                // horrified-and-slowed factor at 1.
                float weaponSpeed = equipment.Equipped && !lastPlayerAction.IgnoreWeaponSpeed ? equipment.WeaponPickUp.AnimationSpeed : BaseAnimatorSpeed;
                var speed = MathFormulas.AdditivePercentMultiplier(Player.PlayerStats.SpeedConverted);
                var runSpeed = Player.HasPerkType(PerkDataEquip.EquipPerkType.EscapeArtist) ? 1 : ScareController.HorrifiedSpeedMultiplier * (statusReceiverSlow.SlowActions ? statusReceiverSlow.SlowFactor : 1f);
                var whirlwindSpeed = InWhirlwind ? MathFormulas.GetSpellDanceSpeedMultiplier() : 1;
                
                ikAnimator.speed = BaseAnimatorSpeed * weaponSpeed * speed * runSpeed * whirlwindSpeed;
            }
            
            if (bufferedPlayerAction != null)
            {
                // Player is actively holding the input, do not clear buffer
                bool inputHeld = bufferedPlayerAction.AllowHoldBuffer && bufferedPlayerAction.InputHeld;
                
                // A buffered input is dropped after BufferedInputMaxTime unless the action allows
                // holding and the input is still held.
                bool bufferedInputTimedOut = Time.time - bufferedInputTimestamp >= BufferedInputMaxTime && !inputHeld;
                // Say an action starts at t=10.0. A press buffered at t=10.1 is 0.1 s later, not
                // above BufferedActionMinTime, so if the action ends first that buffer is
                // discarded; a press at t=10.3 fires. After CancelAction the start time is -1, so
                // any buffered press fires.
                bool bufferedActionTimedOut = bufferedInputTimestamp - lastActionTimestamp > BufferedActionMinTime || inputHeld;
                
                if (bufferedInputTimedOut)
                {
                    ClearBuffer();
                }
                else if (lastPlayerAction == null)
                {
                    if (bufferedActionTimedOut)
                    {
                        InterruptActionTrigger(bufferedPlayerAction);
                    }
                    else
                    {
                        ClearBuffer();
                    }
                } 
                else if (AllowCancel(bufferedPlayerAction))
                {
                    // While an action is still running, the buffered one fires as soon as
                    // AllowCancel accepts it; otherwise it keeps waiting.
                    InterruptActionTrigger(bufferedPlayerAction);
                }
            }
            
            // TriggerReady is read once per action per frame; some overrides store which input
            // fired as a side effect of that read.
            foreach (var possibleAction in possibleActions)
            {
                possibleAction.Update();
                
                if (!possibleAction.TriggerReady) continue;
                
                // Instant actions fire without becoming current, so they neither interrupt the
                // current action nor stop the scan.
                if (possibleAction.AllowInstantTrigger)
                {
                    possibleAction.Trigger();
                    continue;
                }
                
                // The first ready action either interrupts or is buffered. The break then skips
                // the remaining actions, including their Update calls, for this frame.
                if (lastPlayerAction == null || AllowCancel(possibleAction))
                {
                    InterruptActionTrigger(possibleAction);
                    break;
                }
                else
                {
                    BufferAction(possibleAction);
                    break;
                }
            }
            
            if (lastPlayerAction == null)
            {
                // Uses Time.unscaledDeltaTime, so the count is unaffected by Time.timeScale.
                timeNotActing += Time.unscaledDeltaTime;

                if (timeNotActing > TimeNotActingDuration && !ComboIndicator.Active)
                {
                    PlayerCombos.ClearComboActions();
                }
            }
            else
            {
                timeNotActing = 0;
            }
        }

        public static void CancelAction()
        {
            if (Instance)
            {
                Instance.DoCancelAction();
            }
        }

        /// <summary>
        /// Setting the timestamp to -1 puts the next buffered action well clear of
        /// BufferedActionMinTime, and DoTriggerAction relies on that.
        /// </summary>
        private void DoCancelAction()
        {
            lastPlayerAction?.Cancel();
                
            lastPlayerAction = null;
            ClearBuffer();
            lastActionTimestamp = -1;
        }

        /// <summary>
        /// Playing Idle and calling Update(0) applies the idle state at once, so the new action's
        /// Trigger starts from Idle. ClearBuffer runs after Trigger, so when the triggered action
        /// is the buffered one, it also receives OnBufferCleared.
        /// </summary>
        private void InterruptActionTrigger(PlayerActionBase action)
        {
            // In case we replace an ongoing action, make sure we cancel it first
            if (Player.SpecialAbility.Data.ActionCancel)
            {
                Player.SpecialAbility.Deactivate(true);
            }
            
            lastPlayerAction?.Cancel();
            
            PlayerIKController.ResetIKTargets();
            PlayerIKController.SetMoving(false);
            
            ikAnimator.Play("Idle");
            ikAnimator.Update(0);
            
            action.Trigger();
            
            lastPlayerAction = action;
            ClearBuffer();
            lastActionTimestamp = Time.time;

            // The hit-cancel and block-cancel windows are closed at the start of every new action.
            Player.DisallowHitCancel();
            Player.DisallowBlockCancel();
        }

        public static bool InAction<T>() where T : PlayerActionBase
        {
            return HasActiveAction && Instance.lastPlayerAction is T;
        }

        public static void TriggerAction<T>() where T : PlayerActionBase
        {
            if (Instance)
            {
                Instance.DoTriggerAction<T>();
            }
        }

        /// <summary>
        /// Disabling the component stops its Update, so no actions are polled, buffered or sped up.
        /// </summary>
        public static void SetEnabled(bool enabled)
        {
            if (Instance)
            {
                Instance.enabled = enabled;
            }
        }

        /// <summary>
        /// Cancels the current action and the buffer, then buffers the first action of type T.
        /// Because of the -1 timestamp, that action fires on the next Update; nothing happens if no
        /// action matches.
        /// </summary>
        private void DoTriggerAction<T>() where T : PlayerActionBase
        {
            CancelAction();

            foreach (PlayerActionBase playerAction in possibleActions)
            {
                if (playerAction is T)
                {
                    BufferAction(playerAction);
                    return;
                }
            }
        }

        /// <summary>
        /// The replaced action gets OnBufferCleared before the new one gets OnBufferAdded, and the
        /// buffer time restarts the timeout.
        /// </summary>
        private void BufferAction(PlayerActionBase action)
        {
            bufferedPlayerAction?.OnBufferCleared();
            
            bufferedPlayerAction = action;
            bufferedPlayerAction.OnBufferAdded();
            bufferedInputTimestamp = Time.time;
        }

        private void ClearBuffer()
        {
            bufferedPlayerAction?.OnBufferCleared();
            
            bufferedPlayerAction = null;
        }
        
        /// <summary>
        /// Requests from actions other than the buffered one are ignored.
        /// </summary>
        private void OnRequestClearSelfBuffer(PlayerActionBase action)
        { 
            if (bufferedPlayerAction == action)
            {
                ClearBuffer();
            }
        }

        /// <summary>
        /// Rebind resets the animator to its default state and rebinds its animated properties.
        /// </summary>
        public static void ResetAnimator()
        {
            if (Instance)
            {
                Instance.ikAnimator.Rebind();
            }
        }
    }
}
