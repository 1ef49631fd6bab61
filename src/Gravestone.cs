/*
 * Supplies a gravestone's header and description. These are either the inspector strings or, with
 * UseProfile, the Steam persona name and a tally of deaths and victories.
 */
using UnityEngine;
using Steamworks;

public class Gravestone : MonoBehaviour
{
    public string Header;
    [TextArea]
    public string Description;
    public bool UseProfile;
    public EmissionLerp EmissionLerp;
    public Transform LootTransform;

    public string GetHeader()
    {
        var header = Header;
        // The Steam name is used only once Steam is initialized; otherwise the inspector Header is
        // kept even when UseProfile is set.
        if (UseProfile && SteamManager.Initialized)
        {
            header = SteamFriends.GetPersonaName();
        }
        return header;
    }

    public string GetDescription()
    {
        var description = Description;
        // With UseProfile the inspector Description is ignored entirely. The counts come from
        // ActiveProgressData, so they follow HardMode.
        if (UseProfile)
        {
            var deaths = string.Format("Deaths: {0}", Global.ActiveProgressData.Deaths);
            var victories = string.Format("Victories: {0}", Global.ActiveProgressData.Victories);
            var rest = "May you never rest...";
            description = rest + '\n' +deaths + '\n' + victories;
        }
        return description;
    }

    public void Activate()
    {

    }
}
