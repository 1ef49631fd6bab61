/*
 * Shows one perk in a list, as either an equip perk or a permanent perk, depending on which
 * nullable type is set. Selecting it shows the highlight and sends that perk's description to the
 * tooltip. Disabling hides the highlight and level badge and clears both types, so the tab needs a
 * type again after it is re-enabled.
 */
using static ItemStats;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PerkTab : MonoBehaviour
{
    // Vars.
    public TextMeshProUGUI TitleText = null;
    public TextMeshProUGUI LevelText = null;
    public Transform LevelParent = null;
    public Image PerkImage = null;
    public Image PerkBorder = null;
    public Image SelectHighlight = null;

    public PerkDataEquip.EquipPerkType? PerkType = null;
    public PerkDataPermanent.PermanentPerkType? PermanentPerkType = null;
    public int PassivePerkAddValue { get; set; } = 0;


    // Functions.
    private void OnDisable()
    {
        SetSelectHighlight(false);
        LevelParent.gameObject.SetActive(false);

        PerkType = null;
        PermanentPerkType = null;
    }

    public void SetBorderAndTextColor()
    {
        // Innate equip perks get the Godlike rarity colour on border and title; all others are
        // white.
        if (InnatePerk)
        {
            PerkBorder.color = UI.StatsUI.GetRarityColor(ItemRarity.Godlike);
            TitleText.color = UI.StatsUI.GetRarityColor(ItemRarity.Godlike);
        }
        else
        {
            PerkBorder.color = Color.white;
            TitleText.color = Color.white;
        }
    }

    public void SetLevelText(int level)
    {
        // A level of zero or below hides the level badge.
        LevelParent.gameObject.SetActive(level > 0);
        LevelText.text = UI.ContextDisplay.ToNumberSkipOne(level);
    }

    public void SetSelectHighlight(bool show)
    {
        SelectHighlight.gameObject.SetActive(show);
        
        if (!show)
        {
            return;
        }
        
        if (PerkType != null)
        {
            UI.TooltipUI.SetTooltip(Global.GetEquipPerkData(PerkType.Value).GetDescription(InnatePerk));
        }

        // If both types are set, the permanent perk's description is written last and replaces the
        // equip one.
        if (PermanentPerkType != null)
        {
            UI.TooltipUI.SetTooltip(Global.GetPermanentPerkData(PermanentPerkType.Value).GetDescription(PassivePerkAddValue));
        }
    }

    /// <summary>
    /// True only for an equip perk, and only while the player class UI is activated, or the session
    /// lists the perk as special, or the player's class has it innately.
    /// </summary>
    public bool InnatePerk => PerkType != null && (UI.PlayerClassUI.Activated || 
                                                   Global.SessionProgressData.SpecialPerks.Contains(PerkType.Value) ||
                                                   Global.PlayerClass.HasInnateEquipPerkType(PerkType.Value));
}
