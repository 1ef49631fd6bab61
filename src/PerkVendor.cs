/*
 * Rerolls the vendor's orbs each time it is re-enabled, unless the vendor was used this session,
 * in which case all orbs stay disabled.
 */
using UnityEngine;

public class PerkVendor : MonoBehaviour
{
    public PerkOrbController PerkOrbController;
    
    bool firstEnableIgnored;

    void OnEnable()
    {
        bool usedPerkOrbVendor = Global.SessionProgressData.IsValid && Global.SessionProgressData.PerkVendorUsed;

        // The first OnEnable only sets the flag. Only later enables regenerate.
        if (firstEnableIgnored && !usedPerkOrbVendor)
            PerkOrbController.RegeneratePerks();
        firstEnableIgnored = true;

        if (usedPerkOrbVendor)
            PerkOrbController.DisableAll();
    }
}
