/*
 * Helpers that run an action on a percentage chance, or run one action picked at random from an
 * array.
 */
using System;
using UnityEngine;

public static class RandomAction
{
    private const float UpperBound = 100f;

    public static bool ChanceForAction(int chance, Action action, bool conditionalOverride = false)
    {
        // chance is a percent. Roll in [0, 100], and the action runs unless the roll exceeds
        // chance, or always when conditionalOverride is set. Chance 30 with a roll of 42 returns
        // false.
        if (UnityEngine.Random.Range(0f, UpperBound) > chance && !conditionalOverride)
        {
            return false;
        }
        action?.Invoke();
        return true;
    }
    
    public static bool ChanceForAction(float chance, Action action, bool conditionalOverride = false)
    {
        // A fractional chance is scaled to a percent and floored: 0.375 becomes 37.
        return ChanceForAction(Mathf.FloorToInt(chance * UpperBound), action, conditionalOverride);
    }

    public static void PlayRandomAction(Action[] actions)
    {
        if (actions.Length < 1)
        {
            return;
        }
            
        // Each index is equally likely, since the integer Range excludes its upper bound. A null
        // entry that gets picked does nothing.
        var pickedAction = actions[UnityEngine.Random.Range(0, actions.Length)];
            
        pickedAction?.Invoke();
    }
}
