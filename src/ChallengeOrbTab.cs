/*
 * Shows one challenge orb in a list. When its highlight is shown, it sends the orb's combined
 * description to the shared tooltip. Once the challenge is purged, it gets a greyed,
 * struck-through look. Disabling the tab always hides its highlight.
 */
using ChallengeOrbs;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ChallengeOrbTab : MonoBehaviour
{
    public ChallengeOrbPickUpData ChallengeOrbPickUpData;

    public TextMeshProUGUI ChallengeNameText;
    public Image ChallengeCurse;
    public Image ChallengeBuff;
    public Image ChallengeCurseBorder;
    public Image SelectHighlight;


    private void OnDisable()
    {
        SetSelectHighlight(false);
    }

    public void SetSelectHighlight(bool show)
    {
        SelectHighlight.gameObject.SetActive(show);

        // Hiding the highlight, or a tab with no orb data, leaves the tooltip as it was.
        if (!show || ChallengeOrbPickUpData == null)
        {
            return;
        }

        UI.TooltipUI.SetTooltip(ChallengeOrbPickUpData.GetCombinedString());
    }

    public void UpdatePurged()
    {
        // A tab that is not purged is left unchanged, and nothing here undoes the purged look.
        if (!ChallengeOrbPickUpData.ChallengePurged)
        {
            return;
        }

        ChallengeNameText.fontStyle = FontStyles.Strikethrough;
        ChallengeNameText.color = Color.gray;
        ChallengeCurseBorder.color = Color.gray;
        
        // Only the border and curse icons fade to a quarter alpha. The buff icon keeps its colour.
        SetAlpha(ChallengeCurseBorder, 0.25f);
        SetAlpha(ChallengeCurse, 0.25f);
    }

    private void SetAlpha(Image image, float val)
    {
        var curseColor = image.color;
        curseColor.a = val;
        image.color = curseColor;
    }
}
