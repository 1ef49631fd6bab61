/*
 * Asset holding an ability's icon, prefab, animation, cooldown and duration. GetDescription fills
 * {0} in Description with Duration when Duration is positive; for example, 5 gives "5".
 */
using UnityEngine;

namespace SpecialAbilities
{
    [CreateAssetMenu(menuName = "Game Data/Special Ability Data")]
    public class SpecialAbilityData : ScriptableObject
    {
        public Sprite Icon;
        public SpecialAbility Prefab;
        public AnimationClip AnimationClip;

        public bool ActionCancel;

        [TextArea]
        public string Description;
    
        public float Cooldown;
        public float Duration;

        public string GetDescription()
        {
            return Duration > 0 ? string.Format(Description, Duration) : Description;
        }
    }
}
