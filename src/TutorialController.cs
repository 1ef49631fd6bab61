/*
 * Every frame, shows or hides each child tutorial from a saved preference. Children are hidden
 * only when the Enable Tutorials key exists and holds "false", so a missing key shows them.
 */
using UnityEngine;

public class TutorialController : MonoBehaviour 
{
    // Constants.
    public const string TutorialKey = "Enable Tutorials";


    // Functions.
    private void Update() 
    {
        foreach (Transform child in transform) 
        {
            bool alwaysDisableTutorials = PlayerPrefs.HasKey(TutorialKey) && PlayerPrefs.GetString(TutorialKey) == "false";
            child.gameObject.SetActive(!alwaysDisableTutorials);
        }
    }
}
