/*
 * Base class for projectiles. It holds the hitbox and the base HitData, works out damage scaled by
 * the player's stats, and offers virtual lifecycle hooks (Ready, Activate, Deactivate, CleanUp)
 * that weapons call. It also charges weapon durability for each use.
 */
using HitDetection;
using PlayerActionLogic;
using UnityEngine;
using Utility.Attribute;

public abstract class ProjectileBase : MonoBehaviour
{

   #region variables
   public float AttackCoefficient = 1f;

   [GetComponent(SearchMode.Self)]
   public Hitbox Hitbox;
   public HitData HitData;

   void OnValidate()
   {
      // Runs when the component's values change in the editor, passing HitData by ref so it can be
      // adjusted in place.
      HitData.ValidateHealthRatio(ref HitData);
   }
   #endregion

   #region scripting
   /// <summary>
   /// Calculate hit data and activate hitbox object
   /// </summary>
   protected void ActivateHitboxWithPlayerModifiers(float damageMultiplier, bool crit = false, bool hitstop = false)
   {
      ActivateHitboxWithPlayerModifiers(Hitbox, damageMultiplier, crit, hitstop);
   }
   /// <summary>
   /// Calculate hit data and activate hitbox under a different hitbox source
   /// </summary>
   protected void ActivateHitboxWithPlayerModifiers(Hitbox damageSource, float damageMultiplier, bool crit = false, bool hitstop = false)
   {
      var hitData = GetHitDataWithPlayerModifiers(damageMultiplier, crit, hitstop);
      damageSource.Activate(hitData);
   }
   /// <summary>
   /// Damage is (base + attack bonus) × global multiplier × WizardsTouch percent ×
   /// damageMultiplier, floored. Example: base 10, bonus 2, global 1.5, perk 1, multiplier 2 gives
   /// 12 × 1.5 × 1 × 2 = 36.
   /// </summary>
   public HitData GetHitDataWithPlayerModifiers(float damageMultiplier, bool crit = false, bool hitstop = false)
   {
      var hitData = HitData;
      hitData.Source = HitSource.Player;
      hitData.Crit = crit;
      // Player hits always stun for 0.1, and hitstop is zeroed unless it is asked for.
      hitData.Stun = 0.1f;
      
      if (!hitstop)
      {
         hitData.Hitstop = 0f;
      }
      float modifiedDamage = hitData.Damage;
      var permanentPerkData = Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.WizardsTouch);

      modifiedDamage += PlayerLogic.PlayerStats.GetAttackBonus(AttackCoefficient);
      modifiedDamage *= PlayerLogic.PlayerStats.GlobalDamageMultiplier();
      modifiedDamage *= permanentPerkData.PercentValue;
      modifiedDamage *= damageMultiplier;

      hitData.Damage = Mathf.FloorToInt(modifiedDamage);

      return hitData;
   }
   public virtual void Ready() {}
   public virtual void CleanUp() {}
   public virtual void Activate(Transform originTransform, float range, float damageMultiplier, DurabilityStats durabilityStats) {}
   public virtual void Deactivate() {}

   /// <summary>
   /// A null durability means a free cast and costs nothing. The Clarity perk lowers the cost of
   /// each use from 1 to 0.75.
   /// </summary>
   public static void ConsumeDurability(DurabilityStats durabilityStats)
   {
      if (durabilityStats == null)
      {
         return;
      }
      if (PlayerLogic.Player.HasPerkType(PerkDataEquip.EquipPerkType.Clarity))
      {
         durabilityStats.TakeDamageUse(0.75f);
      }
      else
      {
         durabilityStats.TakeDamageUse(1f);
      }
   }
   #endregion
}
