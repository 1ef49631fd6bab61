/*
 * Asset holding a text block and the name of a PlayerPrefs key.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Game Data/Text Data")]
public class TextData : ScriptableObject
{
    [TextArea] public string Text;
    public string PlayerPrefKey;
}
