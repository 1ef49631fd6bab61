/*
 * Picks a tutorial entry when enabled and shows it, with the bound input action, when Activate is
 * called.
 */
using UI;
using UnityEngine;
using UnityEngine.InputSystem;

public class TutorialPrompt : MonoBehaviour 
{
    // Vars.
    [SerializeField] private TutorialData[] tutorialDatum = null;
    [SerializeField] private InputActionReference inputActionReference = null;
    
    private TutorialData data;

    
    // Functions.
    private void OnEnable() 
    {
        // The first unlocked entry wins. If none is unlocked, the last entry is kept, and an entry
        // without unlock data never stops the scan.
        foreach (var tutorialData in tutorialDatum)
        {
            data = tutorialData;
            if (tutorialData.UnlockData && tutorialData.UnlockData.IsUnlocked())
            {
                break;
            }
        }
    }

    public void Activate()
    {
        if (data != null)
        {
            ContextController.ShowTutorialPrompt(data.TutorialText, data.TutorialDescription, inputActionReference);
        }
    }
}
