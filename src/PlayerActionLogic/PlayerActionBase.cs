/*
 * Provides the shared lifecycle for player actions. Trigger subscribes to the IK animation events
 * (unless the action triggers instantly), runs the subclass's ProcessTrigger and raises
 * TriggerEvent. Begin and end active-frame events are tracked in currentEventName and passed to
 * the subclass hooks. Cancel unsubscribes, closes any open active-frame window so hitboxes are
 * shut before ProcessCancel, then raises CancelEvent. The buffer flag changes only through
 * OnBufferAdded and OnBufferCleared, and Active reports whether any named animation is playing and
 * not blending back to idle.
 */
using System;
using System.Collections.Generic;
using PlayerLogic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace PlayerActionLogic
{
    public abstract class PlayerActionBase
    {
        public abstract string[] AnimationNames { get; }
        
        /// <summary>
        /// Starting with empty handlers means Invoke never throws when nobody has subscribed.
        /// </summary>
        public static event Action<PlayerActionBase> TriggerEvent = _ => { };
        public static event Action<PlayerActionBase> CancelEvent = _ => { };
        internal static event Action<PlayerActionBase> RequestClearSelfBufferEvent = _ => { };
        
        protected Animator Animator { get; }
        protected InputActionReference InputActionReference { get; }
        /// <summary>
        /// True from OnBufferAdded until OnBufferCleared.
        /// </summary>
        protected bool Buffered;
        
        public bool ActiveFramesStarted { get; private set; }
        public virtual bool HideWeapon => false;
        public virtual bool AllowHoldBuffer => false;
        public virtual bool AllowInstantTrigger => false;
        public virtual bool AllowSelfActiveFrameCancel => false;
        public virtual bool IgnoreWeaponSpeed => PlayerWeaponController.UsingSpellWeapon;
        public bool InActiveFrames => !string.IsNullOrEmpty(currentEventName);
        
        protected PlayerActionBase(Animator animator, InputActionReference inputActionReference)
        {
            Animator = animator;
            InputActionReference = inputActionReference;
        }

        internal void Trigger()
        {
            if (!AllowInstantTrigger)
            {
                IKAnimationEvents.BeginActiveFramesEvent += OnBeginActiveFrames;
                IKAnimationEvents.EndActiveFramesEvent += OnEndActiveFrames;
                IKAnimationEvents.PerformActionEvent += OnPerformAction;
            }

            // For actions that hide the weapon, the left hand is reattached and the animator
            // rebound before ProcessTrigger, so the rebind does not reset an animation the
            // subclass starts.
            if (HideWeapon && !AllowInstantTrigger)
            {
                PlayerIKController.ReattachLeftHandToRoot();
                Animator.Rebind();
            }
            
            ProcessTrigger();

            if (!AllowInstantTrigger)
            {
                PlayerIKController.ShowHandSockets(!HideWeapon);
            }

            TriggerEvent.Invoke(this);
        }

        internal void Cancel()
        {
            UnsubscribeEvents();
            
            // Closing the open window here runs the subclass's ProcessEndActiveFrames, so hitboxes
            // switch off even though the end event can no longer arrive after unsubscribing.
            if (InActiveFrames)
            {
                OnEndActiveFrames(currentEventName);
            }
            
            ProcessCancel();
            PlayerIKController.ShowHandSockets(true);
            ActiveFramesStarted = false;

            CancelEvent.Invoke(this);
        }

        internal void CleanUp()
        {
            UnsubscribeEvents();
            ProcessCleanUp();
        }

        internal void OnBufferAdded()
        {
            Buffered = true;
            ProcessBufferAdded();
        }

        internal void OnBufferCleared()
        {
            Buffered = false;
            ProcessBufferCleared();
        }

        protected virtual void ProcessBeginActiveFrames(string eventName) { }

        protected virtual void ProcessEndActiveFrames(string eventName) { }

        protected virtual void ProcessBufferAdded() { }

        protected virtual void ProcessBufferCleared() { }

        protected virtual void ProcessCleanUp() { }

        protected abstract void ProcessTrigger();

        protected abstract void ProcessCancel();

        private void OnBeginActiveFrames(string eventName)
        {
            currentEventName = eventName;
            ActiveFramesStarted = true;
            ProcessBeginActiveFrames(eventName);
        }

        private void OnEndActiveFrames(string eventName)
        {
            currentEventName = null;
            ProcessEndActiveFrames(eventName);
            PlayerIKController.ShowHandSockets(true);
        }

        private void UnsubscribeEvents()
        {
            IKAnimationEvents.BeginActiveFramesEvent -= OnBeginActiveFrames;
            IKAnimationEvents.EndActiveFramesEvent -= OnEndActiveFrames;
            IKAnimationEvents.PerformActionEvent -= OnPerformAction;
        }

        protected virtual void OnPerformAction(string eventName) { }

        public virtual void Update() { }

        /// <summary>
        /// True only while the named state is current and the animator is not in its "name -&gt;
        /// Idle" transition. The transition name is built once per animation name and cached.
        /// </summary>
        protected bool InAnimation(string animName)
        {
            bool correctAnimation = Animator.GetCurrentAnimatorStateInfo(0).IsName(animName);

            if (!animIdleTransitionNames.ContainsKey(animName))
            {
                animIdleTransitionNames.Add(animName, animName + " -> Idle");
            }

            bool transitioningToIdle = Animator.GetAnimatorTransitionInfo(0).IsName(animIdleTransitionNames[animName]);
            return correctAnimation && !transitioningToIdle;
        }

        /// <summary>
        /// By default only a swap action can cancel this one; subclasses widen the rule.
        /// </summary>
        public virtual bool AllowCancelFromAction(PlayerActionBase action) => action is PlayerActionSwap;

        public virtual bool Active
        {
            get
            {
                foreach (string animName in AnimationNames)
                {
                    if (InAnimation(animName))
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        public virtual bool TriggerReady => InputPressed;

        public bool InputPressed => InputManager.OnButtonDown(InputActionReference, false);

        public bool InputReleased => InputManager.OnButtonUp(InputActionReference, false);

        public bool InputHeld => InputManager.OnButtonHeld(InputActionReference);

        protected void RequestClearSelfBuffer() => RequestClearSelfBufferEvent.Invoke(this);

        
        
        private string currentEventName;
        
        private Dictionary<string, string> animIdleTransitionNames = new Dictionary<string, string>();
    }
}
