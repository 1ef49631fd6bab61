/*
 * Holds the whole save: normal and hard-mode game progress, meta progress and a list of
 * per-session slots. Initialize replaces any null member with a fresh instance and pads the
 * session list to MaxSessions entries.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GameSaveData
{
    public const int MaxSessions = 10;
    public GameProgressData GameProgressData = new GameProgressData();
    public GameProgressData GameProgressDataHard = new GameProgressData();
    public MetaProgressData MetaProgressData = new MetaProgressData();
    public List<SessionProgressData> AllSessionProgressData = new List<SessionProgressData>();

    public void Initialize()
    {
        if (GameProgressData == null)
        {
            GameProgressData = new GameProgressData();
        }

        if (GameProgressDataHard == null)
        {
            GameProgressDataHard = new GameProgressData();
        }

        if (MetaProgressData == null)
        {
            MetaProgressData = new MetaProgressData();
        }

        if (AllSessionProgressData == null)
        {
            AllSessionProgressData = new List<SessionProgressData>();
        }

        // With 3 stored sessions, 7 empty SessionProgressData are appended. With 10 or more, the
        // count is zero or negative, so nothing is added and a longer list is left as it is.
        int sessionDatumsNeeded = MaxSessions - AllSessionProgressData.Count;
        for (int i = 0; i < sessionDatumsNeeded; i++)
        {
            if(sessionDatumsNeeded > 0)
            {
                AllSessionProgressData.Add(new SessionProgressData());
            }
        }
    }
}
