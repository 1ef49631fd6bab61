/*
 * Defines a dialogue asset: an unlock level, selectable options with icons and tooltips, and text
 * sections that each pair content with a sprite and a color.
 */
using System;
using UnityEngine;


[CreateAssetMenu(menuName = "Game Data/Dialogue Data")]
public class DialogueData : ScriptableObject
{
    public int     LevelUnlocked;
    public bool    JustUnlocked { get; set; }
    
    public DialogueOptionData   DialogueOptionData;
    public DialogueSectionData[]    Sections;
    
    
    /// <summary>
    /// JustUnlocked is a property, which Unity does not serialize, so it resets to false each time
    /// the asset is enabled.
    /// </summary>
    private void OnEnable()
    {
        JustUnlocked = false;
    }
}

[Serializable]
public class DialogueOptionData
{
    public DialogueOptionSelectData[]   SelectionData;
    [TextArea] public string             SelectionText;
    public bool IsValid => SelectionData.Length > 0;
}

[Serializable]
public class DialogueOptionSelectData
{
    public Sprite   OptionIcon;
    public Quests.QuestGiver.QuestGiverDialogueOptionType  OptionType;
    public string   OptionText;
    [TextArea] public string TooltipText;
}

[Serializable]
public class DialogueSectionData
{
    public DialogueSectionSpriteData SpriteData;
    [TextArea(10, 20)] public string          Content;
    public Color TextColor = Color.white;
    
    /// <summary>
    /// Fills {0} with the player class name, e.g. "Hi {0}" becomes Hi followed by that name;
    /// literal braces in Content must be doubled or string.Format throws.
    /// </summary>
    public string GetFormattedContent()
    {
        return string.Format(Content, Global.PlayerClass.name);
    }
}

[Serializable]
public class DialogueSectionSpriteData
{
    public Sprite MySprite;
    public float MyHeight;
}
