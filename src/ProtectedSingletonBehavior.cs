/*
 * Generic singleton base. The first instance to Awake becomes the static Instance, and later ones
 * log an error unless AllowInstanceOverride is true. Subclasses hook into Awake, Start and
 * OnDestroy through the virtual Process methods. DoAfterAwake and DoAfterStart subscribe actions
 * to one-time events fired at the end of the matching Unity callback.
 */
using System;
using UnityEngine;

public class ProtectedSingletonBehavior<T> : MonoBehaviour where T : ProtectedSingletonBehavior<T>
{
   protected virtual bool AllowInstanceOverride
   {
      get
      {
         return false;
      }
   }

   /// <summary>
   /// Static members of a generic class are separate for each T, so each singleton type has its own
   /// Instance and events.
   /// </summary>
   private static readonly OneTimeEvent AwakeEvent = new OneTimeEvent();
   private static readonly OneTimeEvent StartEvent = new OneTimeEvent();
   public static bool Exists => Instance != null;
   protected static T Instance;

   protected void Awake()
   {
      if (Instance && !AllowInstanceOverride)
      {
         Debug.LogError("Already an instance of singleton, new: " + gameObject.name + " old: " + Instance.gameObject.name);
         return;
      }
      // The cast is valid because the constraint requires T to derive from this class.
      Instance = (T) this;
      ProcessAwake();
      AwakeEvent.Trigger();
   }

   protected void OnDestroy()
   {
      ProcessDestroy();
      // Both events are reset and Instance is cleared, so a later instance can register and fire
      // the events again.
      AwakeEvent.Reset();
      StartEvent.Reset();
      Instance = null;
   }

   protected void Start()
   {
      ProcessStart();
      StartEvent.Trigger();
   }

   public static void DoAfterAwake(Action action)
   {
      AwakeEvent.Subscribe(action);
   }

   public static void DoAfterStart(Action action)
   {
      StartEvent.Subscribe(action);
   }
   
   protected virtual void ProcessAwake() {}
   protected virtual void ProcessDestroy() {}
   protected virtual void ProcessStart() {}
}
