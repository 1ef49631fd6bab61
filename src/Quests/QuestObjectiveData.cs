/*
 * An asset holding one quest objective's display name, reward experience, type, icon and colour,
 * plus a two-slot tooltip template.
 */
using UnityEngine;

namespace Quests
{
    [CreateAssetMenu(menuName = "Game Data/Quest Objective Data")]
    public class QuestObjectiveData : ScriptableObject
    {
        public enum QuestObjectiveType
        {
            None,
            TimedCompletion,
            KillEnemies,
            SustainCombo,
            Parries,
            NoDamage,
            NoPotions,
            TimedFloorPlateEvent,
            EliteFloorPlateEvent,
            LootChest,
        }

        public string DisplayName;
        public int RewardExp;
        public QuestObjectiveType MyObjectiveType;
        public Sprite ObjectiveIcon;
        public Color ObjectiveColor;
        
        [TextArea(3, 6)]
        public string Description;
        public string DefaultFill;
        public string DefaultFill2;

        /// <summary>
        /// Null or empty fill-ins fall back to the defaults before formatting: a Description of
        /// "Kill {0} in {1}s" called with ("5", null) uses DefaultFill2 for {1}. string.Format
        /// throws if Description refers to an index above {1} or is null.
        /// </summary>
        public string GetTooltip(string fillIn = null, string fillIn2 = null)
        {
            if (string.IsNullOrEmpty(fillIn))
            {
                fillIn = DefaultFill;
            }

            if (string.IsNullOrEmpty(fillIn2))
            {
                fillIn2 = DefaultFill2;
            }
            return string.Format(Description, fillIn, fillIn2);
        }
    }
}
