/*
 * ScriptableObject asset that holds the page texts of the chapters, created from the Game
 * Data/Story Book menu.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Game Data/Story Book")]
public class StoryBook : ScriptableObject
{
	/// <summary>
	/// Each page is edited in a text box 3 to 6 lines tall.
	/// </summary>
	[TextArea(3,6)]
	public string[] ChapterPages;
}
