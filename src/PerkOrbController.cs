/*
 * Fills a group of PerkOrbs with a choice of perks and closes the choice once one is taken. If
 * specialPerks is set, InitOrbs puts one random equip perk on the first orb. Otherwise it offers
 * perks the player picked before and still can level, then random unmaxed perks the class allows.
 * Any permanent-perk activation runs OnActivatePerk. A pick from this group records the perk as
 * guaranteed, disables every orb and the reroll trigger, and tells other controllers through a
 * static event to refill. rolledPerks remembers what was shown so rerolls avoid repeats.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PlayerLogic;

public class PerkOrbController : MonoBehaviour
{
    [SerializeField] PerkOrb[] perkOrbs;
    [SerializeField] PerkDataEquip.EquipPerkType[] specialPerks;
    [SerializeField] Collider perkRerollerTrigger;

    public bool OnlyRepeats { get; private set; }

    void Start()
    {
        InitOrbs();
        GameSession.SubscribeActivatePermanentPerk(OnActivatePerk);
        // The event is static, so it outlives each controller. OnDestroy removes both
        // subscriptions.
        GuaranteedPerkAddedEvent += OnGuaranteedPerkAdded;
    }

    void OnDestroy()
    {
        GameSession.UnsubscribeActivatePermanentPerk(OnActivatePerk);
        GuaranteedPerkAddedEvent -= OnGuaranteedPerkAdded;
    }

    public bool AnyDeactivated()
    {
        foreach (PerkOrb perkOrb in perkOrbs)
        {
            if (perkOrb.Deactivated)
                return true;
        }

        return false;
    }

    public void InitOrbs(bool reroll = false)
    {
        // Returns before the permanent-perk logic, so only orb 0 is set and rolledPerks stays
        // unchanged.
        if (specialPerks.Length > 0)
        {
            perkOrbs[0].InitOrb(specialPerks[UnityEngine.Random.Range(0, specialPerks.Length)]);
            return;
        }

        var availableRequiredPerks = new List<PerkDataPermanent.PermanentPerkType>();
        var availableRandomPerks = new List<PerkDataPermanent.PermanentPerkType>();

        var allPermanentPerkTypes = Enum.GetValues(typeof(PerkDataPermanent.PermanentPerkType));
        var unmaxedPermanentPerksCount = 0;
        foreach (PerkDataPermanent.PermanentPerkType permanentPerkType in allPermanentPerkTypes)
        {
            var alreadyHas = Player.HasPermanentPerkType(permanentPerkType);
            var maxed = Player.MaxedPermanentPerkType(permanentPerkType);
            // A reroll ignores guaranteed perks, so it draws only random ones.
            var guaranteed = !reroll && Player.PlayerStats.GuaranteedSelectedPerks.Contains(permanentPerkType);
            var banned = Global.PlayerClass.BannedPassivePerks.Contains(permanentPerkType);

            // A required perk is owned, not maxed, picked earlier in some group and not banned for
            // the class.
            if (alreadyHas && !maxed && guaranteed && !banned)
                availableRequiredPerks.Add(permanentPerkType);

            // Counts every unmaxed, unbanned type, owned or not, to size the rolledPerks reset
            // below.
            if (!maxed && !banned)
                unmaxedPermanentPerksCount++;
        }

        // With 3 orbs, 3 required perks give 3 > 2, so the random pool stays empty and every orb
        // gets a repeat. With 2 required perks, one slot is left for a random perk.
        if (availableRequiredPerks.Count > perkOrbs.Length - 1)
        {
            OnlyRepeats = true;
        }
        else
        {
            // With 10 unmaxed types and 3 orbs, the history is cleared once it holds more than 7
            // entries. This leaves enough unseen types for a reroll.
            if (rolledPerks.Count > (unmaxedPermanentPerksCount - perkOrbs.Length))
                rolledPerks.Clear();

            foreach (PerkDataPermanent.PermanentPerkType permanentPerkType in allPermanentPerkTypes)
            {
                var maxed = Player.MaxedPermanentPerkType(permanentPerkType);
                // Required perks are excluded so one fill never shows a type twice. On a reroll,
                // anything shown since the last clear is excluded too.
                var alreadyUsed = availableRequiredPerks.Contains(permanentPerkType) || (reroll && rolledPerks.Contains(permanentPerkType));
                var banned = Global.PlayerClass.BannedPassivePerks.Contains(permanentPerkType);
                if (!maxed && !alreadyUsed && !banned)
                    availableRandomPerks.Add(permanentPerkType);
            }
        }

        foreach (PerkOrb perkOrb in perkOrbs)
        {
            if (perkOrb == null)
                continue;
            // Both required and random picks enter rolledPerks, even outside rerolls.
            var perkType = InitOrbAndRemoveFromList(perkOrb, ref availableRequiredPerks, ref availableRandomPerks);
            if (perkType != null)
                rolledPerks.Add((PerkDataPermanent.PermanentPerkType)perkType);

            if (reroll)
                perkOrb.PlayEffect();
        }
    }

    /// <summary>
    /// Required perks go out in list order, which is enum order, before any random draw. When both
    /// lists are empty, the orb is hidden. Unless it is a vendor orb, a SinfulOffering food spawns
    /// where it stood. Null is returned so nothing is recorded.
    /// </summary>
    PerkDataPermanent.PermanentPerkType? InitOrbAndRemoveFromList(PerkOrb perkOrb, ref List<PerkDataPermanent.PermanentPerkType> availableRequiredPerks, ref List<PerkDataPermanent.PermanentPerkType> availableRandomPerks)
    {
        if (availableRequiredPerks.Count > 0)
        {
            var type = availableRequiredPerks[0];
            perkOrb.InitOrb(type);
            availableRequiredPerks.RemoveAt(0);
            return type;
        }
        else
        {
            if (availableRandomPerks.Count < 1)
            {
                perkOrb.Deactivate();
                perkOrb.gameObject.SetActive(false);
                if (!perkOrb.IsPerkVendor)
                    FoodController.SpawnFood(perkOrb.transform.position, 0, ResourceType.SinfulOffering);
                return null;
            }

            var type = availableRandomPerks[UnityEngine.Random.Range(0, availableRandomPerks.Count)];
            
            // Removing the drawn entry keeps later orbs in this fill from getting the same type.
            for (var i = availableRandomPerks.Count - 1; i >= 0; i--)
            {
                if (availableRandomPerks[i] == type)
                {
                    availableRandomPerks.RemoveAt(i);
                    break;
                }
            }

            perkOrb.InitOrb(type);

            return type;            
        }
    }

    /// <summary>
    /// The argument is ignored. The method scans this group's own orbs, so activations from
    /// elsewhere lead here only to a maxed-perk refill.
    /// </summary>
    void OnActivatePerk(PerkDataPermanent.PermanentPerkType permanentPerkType)
    {
        bool chosenPerk = false;
        bool shouldReroll = false;

        foreach (PerkOrb perkOrb in perkOrbs)
        {
            if (perkOrb == null)
                continue;

            if (perkOrb.Activated)
            {
                chosenPerk = true;
                // A pick becomes guaranteed only in groups with more than one orb. Each new entry
                // is broadcast so other open groups refill to show it.
                if (perkOrbs.Length > 1 && !Player.PlayerStats.GuaranteedSelectedPerks.Contains(perkOrb.PerkOrbType))
                {
                    Player.PlayerStats.GuaranteedSelectedPerks.Add(perkOrb.PerkOrbType);
                    GuaranteedPerkAddedEvent(this);
                }
            }
            
            // Checks every orb, picked or not. An offered perk that became maxed triggers a refill
            // when nothing here was chosen.
            if (Player.MaxedPermanentPerkType(perkOrb.PerkOrbType))
                shouldReroll = true;
        }

        if (chosenPerk)
        {
            DisableAll();
            // Remove reroll ability on selecting one perk
            if (perkRerollerTrigger != null)
                perkRerollerTrigger.enabled = false;
        }
        else if (shouldReroll)
        {
            InitOrbs();
        }
    }

    public void DisableAll()
    {
        foreach (PerkOrb perkOrb in perkOrbs)
        {
            perkOrb.Deactivate();
        }
    }

    /// <summary>
    /// Brings back every orb and fills it fresh. PerkVendor calls this when it is re-enabled.
    /// </summary>
    public void RegeneratePerks()
    {
        foreach (PerkOrb perkOrb in perkOrbs)
        {
            perkOrb.Reactivate();
        }

        InitOrbs();
    }

    /// <summary>
    /// Skips its own broadcast and any group where a choice already closed an orb.
    /// </summary>
    void OnGuaranteedPerkAdded(PerkOrbController perkOrbController)
    {
        if (perkOrbController == this || AnyDeactivated())
            return;

        InitOrbs();
    }

    /// <summary>
    /// Starting with an empty handler lets it be invoked without a null check.
    /// </summary>
    static event Action<PerkOrbController> GuaranteedPerkAddedEvent = (_) => { };
    HashSet<PerkDataPermanent.PermanentPerkType> rolledPerks = new HashSet<PerkDataPermanent.PermanentPerkType>();
}
