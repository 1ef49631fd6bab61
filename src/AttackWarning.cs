/*
 * Shows an enemy's attack warning while its object is active. Initialize supplies an optional
 * predicate that decides whether the warning shows, defaulting to show, and a callback run on
 * enable. Each frame, the directional indicator UI adds or removes this warning according to the
 * predicate. Disabling removes the warning and deactivates the listed objects.
 */
using System;
using UnityEngine;

// Attached to enemies, responsible for showing attack warnings to Player
public class AttackWarning : MonoBehaviour
{
    [SerializeField]
    private GameObject[] gameObjectsToDisable;

    public float AttackRange { get; set; }
    private System.Func<bool> ShowWarning { get; set; }
    private System.Action EnableCallback { get; set; }
    private bool Show => ShowWarning?.Invoke() ?? true;

    // For player blocking check
    private float blockStartTimestamp;
    private float enableTimestamp;
    /// <summary>
    /// True only if the player's block began after the warning was enabled. For example, an enable
    /// at 3.0s and a block at 3.2s gives 0.2, so a parry is possible, while a block that began at
    /// 2.9s gives false.
    /// </summary>
    public bool CanParry => blockStartTimestamp - enableTimestamp > 0f;

    public void Initialize(System.Func<bool> showWarning, System.Action enableCallback)
    {
        ShowWarning = showWarning;
        EnableCallback = enableCallback;
    }

    private void Awake()
    {
        PlayerActionLogic.PlayerActionBase.TriggerEvent += OnActionTrigger;
        InstanceTracker<AttackWarning>.AddInstance(this);
    }

    private void OnDestroy()
    {
        PlayerActionLogic.PlayerActionBase.TriggerEvent -= OnActionTrigger;
        InstanceTracker<AttackWarning>.RemoveInstance(this);
    }

    private void OnEnable()
    {
        // When the predicate is false at enable time, the callback is skipped and the enable time
        // is not updated, so CanParry compares against an older enable.
        if (!Show)
        {
            return;
        }

        EnableCallback?.Invoke();
        enableTimestamp = Time.time;
    }

    private void OnDisable()
    {
        UI.DirectionalIndicatorUI.RemoveAttackIndicator(this);

        foreach (var gameObject in gameObjectsToDisable)
        {
            if (gameObject)
            {
                gameObject.SetActive(false);
            }
        }
	}

  	private void Update()
    {
        if (Show)
        {
            UI.DirectionalIndicatorUI.AddAttackIndicator(this, transform.position);
        }
        else
        {
        	UI.DirectionalIndicatorUI.RemoveAttackIndicator(this);
        }
    }

    // Check if player started blocking
    private void OnActionTrigger(PlayerActionLogic.PlayerActionBase action)
    {
        if (action is PlayerActionLogic.PlayerActionBlock)
        {
            blockStartTimestamp = Time.time;
        }
    }
}
