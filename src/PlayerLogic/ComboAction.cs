using System;

namespace PlayerLogic
{
    /// <summary>
    /// One action in a combo. In PlayerComboData setups, None in SubAction or WeaponStyle accepts
    /// any value.
    /// </summary>
    [Serializable]
    public class ComboAction
    {
        public enum BaseActionType
        {
            None = 0,
            Attack,
            Bash,
            Kick,
            Ability
        }

        public enum SubActionType
        {
            None = 0,
            Normal,
            Thrust,
            Whirlwind
        }

        public enum WeaponStyleType
        {
            None = 0,
            Melee,
            Staff,
            Unarmed
        }

        public BaseActionType BaseAction;
        public SubActionType SubAction;
        public WeaponStyleType WeaponStyle;
    }
}
