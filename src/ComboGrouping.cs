/*
 * Wraps one player combo with a repeat count and decides whether it can be offered right now.
 * IsValid chains the checks with short-circuit and, stopping at the first that fails. The combo
 * must be unlocked and not yet performed. Its ability, whirlwind, thrust, length and unarmed
 * requirements must also suit the player's current weapon, ability state and combo progress.
 * HasWhirlwindAction and HasUnarmedAction scan the finisher and then each setup step, the same way
 * the checks do.
 */
using System;
using PlayerLogic;
using UI;
using UnityEngine;

[Serializable]
public class ComboGrouping
{
  public PlayerComboData ComboData;
  public int Repeats;
  public int RepeatsRemaining { get; set; }
  
  
  public bool ComboUnlocked()
  {
    // A combo with no unlock data counts as unlocked.
    return !ComboData.UnlockData || ComboData.UnlockData.IsUnlocked();
  }

  public bool ComboPerformed()
  {
    return PlayerCombos.PriorityComboPerformed(ComboData);
  }

  public bool HasWhirlwindAction()
  {
    if (ComboData.ComboFinisher.SubAction == ComboAction.SubActionType.Whirlwind)
    {
      return true;
    }

    foreach (var comboAction in ComboData.ComboSetup)
    {
      if (comboAction.SubAction == ComboAction.SubActionType.Whirlwind)
      {
        return true;
      }
    }

    return false;
  }

  public bool HasUnarmedAction()
  {
    if (ComboData.ComboFinisher.WeaponStyle == ComboAction.WeaponStyleType.Unarmed)
    {
      return true;
    }
    
    foreach (var comboAction in ComboData.ComboSetup)
    {
      if (comboAction.WeaponStyle == ComboAction.WeaponStyleType.Unarmed)
      {
        return true;
      }
    }

    return false;
  }

  public bool UnarmedOrHasValidUnarmedAction()
  {
    // With no weapon equipped, every combo passes. With one equipped, an unarmed finisher or any
    // unarmed setup step rejects the combo.
    if (!PlayerLogic.PlayerWeaponController.EquippedWeaponContainer.Equipped)
    {
      return true;
    }
    
    if (ComboData.ComboFinisher.WeaponStyle == ComboAction.WeaponStyleType.Unarmed)
    {
      return false;
    }
    
    foreach (var comboAction in ComboData.ComboSetup)
    {
      if (comboAction.WeaponStyle == ComboAction.WeaponStyleType.Unarmed)
      {
        return false;
      }
    }
    
    return true;
  }

  public bool NoWhirlwindOrHasValidWhirlwind()
  {
    // Holding a whirlwind weapon before any combo action has been entered lets every combo pass.
    // Otherwise only the first setup step is checked, so ComboSetup must hold at least one action.
    if (PlayerLogic.PlayerWeaponController.UsingWhirlwindWeapon && PlayerLogic.PlayerCombos.ComboActions.Count < 1)
    {
      return true;
    }
    
    return ComboData.ComboSetup[0].SubAction != ComboAction.SubActionType.Whirlwind || ComboData.GetComboMatches() > 0;
  }

  public bool NoThrustOrHasValidThrust()
  {
    if (PlayerLogic.PlayerWeaponController.UsingThrustingWeapon && PlayerLogic.PlayerCombos.ComboActions.Count < 1)
    {
      return true;
    }
    
    return ComboData.ComboSetup[0].SubAction != ComboAction.SubActionType.Thrust || ComboData.GetComboMatches() > 0;
  }

  public bool NoAbilityOrHasValidAbility()
  {
    // If the finisher or any setup step uses the ability, the combo is valid only while the
    // ability is Ready. Combos without it always pass.
    var toReturn = PlayerLogic.Player.SpecialAbility.MyState == SpecialAbilities.SpecialAbility.AbilityState.Ready;
    if (ComboData.ComboFinisher.BaseAction == ComboAction.BaseActionType.Ability)
    {
      return toReturn;
    }
    foreach (var comboAction in ComboData.ComboSetup)
    {
      if (comboAction.BaseAction == ComboAction.BaseActionType.Ability)
      {
        return toReturn;
      }
    }
    
    return true;
  }

  public bool ShortComboOrChainedLongCombo()
  {
    // Example: a five-step setup always passes. A six-step setup passes only when it already has
    // matches or the HUD's executed-combo total is above zero.
    return ComboData.ComboSetup.Length < 6 || ComboData.GetComboMatches() > 0 || ComboObjectiveHUD.CombosExecutedTotal > 0;
  }

  public bool IsValid()
  {
    return ComboUnlocked() && !ComboPerformed() && NoAbilityOrHasValidAbility() 
                                                && NoWhirlwindOrHasValidWhirlwind() && NoThrustOrHasValidThrust()
                                                && ShortComboOrChainedLongCombo() && UnarmedOrHasValidUnarmedAction();
  }
}
