/*
 * A quest reward asset, made from the Game Data menu: a reward kind, an icon and a tooltip
 * template.
 */
using UnityEngine;

namespace Quests
{
    [CreateAssetMenu(menuName = "Game Data/Quest Reward Data")]
    public class QuestRewardData : ScriptableObject
    {
        public enum QuestRewardType
        {
            None,
            RareWeapon,
            RareArmor,
            UpgradeWeapon,
            UpgradeArmor,
            MaxPassiveSkill,
            InnateItemSkill,
            GoldEssence,
            RemoveCurse,
            DivineRetribution
        }

        public QuestRewardType MyRewardType;
        public Sprite RewardIcon;
        
        [TextArea(3, 6)]
        public string Description;

        public string DefaultFill;

        /// <summary>
        /// Description is a string.Format pattern with one argument, so {0} takes the fill-in, and
        /// a null or empty fill-in uses DefaultFill instead; for example, "Gain {0}" with no
        /// argument and DefaultFill "50" gives "Gain 50".
        /// </summary>
        public string GetTooltip(string fillIn = null)
        {
            if (string.IsNullOrEmpty(fillIn))
            {
                fillIn = DefaultFill;
            }
            return string.Format(Description, fillIn);
        }
    }
}
