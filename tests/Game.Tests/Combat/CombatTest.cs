using PlayerLogic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Tests.Combat
{
    using Player = PlayerLogic.Player;

    /// <summary>
    /// The level with the player as its prefab holds it (combos, clip events, a body that takes
    /// hits), its class's starting weapon and ability picked up as a run starts.
    /// </summary>
    public abstract class CombatTest : GameTest
    {
        protected Player Player;

        protected Player Begin(WeaponPickUp startingWeapon = null, string ability = null)
        {
            GameRig.Global();
            GameRig.Session();
            if (startingWeapon != null)
            {
                Global.PlayerClass.StartingWeapon = startingWeapon;
            }
            if (ability != null)
            {
                PlayerRig.Ability(ability);
            }
            Player = PlayerRig.Build();
            PlayerRig.Combat(Player);
            PlayerRig.Body(Player);
            Tests.Rooms.RoomsRig.Singletons();
            Engine.Run(5);
            return Player;
        }

        protected static InputAction Input(string name) => PlayerRig.Action("Player/" + name);

        /// <summary>Presses and releases the input a frame later.</summary>
        protected static void Tap(string name)
        {
            Input(name).Press();
            Engine.Step();
            Input(name).Release();
            Engine.Step();
        }

        protected void Clip(string method, string eventName) => PlayerRig.ClipEvent(Player, "AnimationEvent_" + method, eventName);

        protected Animator IK => PlayerRig.IKAnimator(Player);
    }
}
