/*
 * ScriptableObject asset naming a level by area type, area letter and level number within that
 * area.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Game Data/Level Progress Key")]
public class LevelProgressKey : ScriptableObject
{
    public enum AreaLevelType { None = 0, Dungeon = 1, Cave = 2, Forest = 3, MawOfSin = 4, TrialOfResolve = 5 }
    public enum AreaLetterType { A, B, C, D, None }

    public AreaLevelType LevelType;
    public AreaLetterType AreaLetter;
    public int AreaLevel;

    public bool FinalAreaLevel => AreaLevel >= 5;
    /// <summary>
    /// Five levels per letter: letter C (2) at level 3 gives 2*5+3 = 13; level 5 or above counts as
    /// final.
    /// </summary>
    public int TotalLevel => ((int)AreaLetter * 5) + AreaLevel;
}
