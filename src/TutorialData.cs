/*
 * One tutorial's title, its description and the unlock data that gates it.
 */
using UnityEngine;

[System.Serializable]
public class TutorialData
{
  public string TutorialText;
  [TextArea]
  public string TutorialDescription;
  public UnlockData UnlockData;
}
