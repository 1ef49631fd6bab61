/*
 * Drives a SpiritDrill as a special ability. The drill is parked under the player's persistent
 * spell parent at startup, switched on with the player as origin while the ability runs, with the
 * player's visuals hidden, and switched off again on cooldown.
 */
using PlayerActionLogic;
using PlayerLogic;
using UnityEngine;

namespace SpecialAbilities
{
    public class BoneSaw : SpecialAbility
    {
        public SpecialProjectiles.SpiritDrill spiritDrill;

        public Vector3 LocalPosition;
        public Vector3 LocalEulerAngles;

        private void Awake()
        {
            spiritDrill.Deactivate();
            Transform spiritDrillTransform = spiritDrill.transform;
            // worldPositionStays is false, so LocalPosition and LocalEulerAngles are relative to
            // the new parent.
            spiritDrillTransform.SetParent(Player.PersistentSpellParent, false);
            spiritDrillTransform.localPosition = LocalPosition;
            spiritDrillTransform.localEulerAngles = LocalEulerAngles;
        }

        protected override void OnTrigger()
        {
            PlayerActionController.CancelAction();
            Player.ActivatePlayerVisibleObjects(false);
            // On the drill's first activation, range -1 gives its capsules center z -0.5 and
            // height -1; damage scales with the current overall level.
            spiritDrill.Activate(Player.Transform, -1f, MathFormulas.StandardLevelMultiplier(GameSession.CurrentOverallLevel), null);
        }

        protected override void OnCooldown(bool earlyCancel)
        {
            spiritDrill.Deactivate();
            Player.ActivatePlayerVisibleObjects(true);
        }
    }
}
