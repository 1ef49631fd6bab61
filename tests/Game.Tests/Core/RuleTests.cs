/*
 * Tests rules that need little scene setup. In PlayerComboData matching, None in a combo step
 * matches any sub-action or weapon style. Component reference fields are filled from the
 * component's own object, its parent, its children and child arrays. InstanceTracker tells a late
 * listener about instances created before it registered, and stops reporting removals once it
 * unregisters.
 */
using System.Collections.Generic;
using HitDetection;
using PlayerLogic;
using SpecialProjectiles;
using StatusLogic;
using UnityEngine;
using Utility.Attribute;
using Xunit;
using static PlayerLogic.ComboAction;

namespace Tests.Core
{
    public class RuleTests : GameTest
    {
        /// <summary>
        /// Sub-action and style default to None, which the combo tests use as the wildcard.
        /// </summary>
        private static ComboAction Action(BaseActionType baseAction, SubActionType subAction = SubActionType.None, WeaponStyleType style = WeaponStyleType.None)
        {
            return new ComboAction { BaseAction = baseAction, SubAction = subAction, WeaponStyle = style };
        }

        [Fact]
        public void AComboStepWithNoneMatchesAnySubActionAndWeaponStyle()
        {
            var combo = ScriptableObject.CreateInstance<PlayerComboData>();
            // The setup names only Attack and the finisher only Kick, so a Staff Thrust attack
            // followed by an Unarmed Normal kick must still match.
            combo.ComboSetup = new[] { Action(BaseActionType.Attack) };
            combo.ComboFinisher = Action(BaseActionType.Kick);

            var actions = new List<ComboAction> { Action(BaseActionType.Attack, SubActionType.Thrust, WeaponStyleType.Staff), Action(BaseActionType.Kick, SubActionType.Normal, WeaponStyleType.Unarmed) };

            Assert.True(combo.ComboPerformed(actions));
        }

        [Fact]
        public void AComboStepWithASetSubActionOrBaseActionRejectsOthers()
        {
            var combo = ScriptableObject.CreateInstance<PlayerComboData>();
            combo.ComboSetup = new[] { Action(BaseActionType.Attack, SubActionType.Thrust) };
            combo.ComboFinisher = Action(BaseActionType.Kick);

            // The first list fails on sub-action, Normal against Thrust. The second fails on base
            // action, Bash against Attack, even though its sub-action matches.
            Assert.False(combo.ComboPerformed(new List<ComboAction> { Action(BaseActionType.Attack, SubActionType.Normal), Action(BaseActionType.Kick) }));
            Assert.False(combo.ComboPerformed(new List<ComboAction> { Action(BaseActionType.Bash, SubActionType.Thrust), Action(BaseActionType.Kick) }));
        }

        [Fact]
        public void GetComponentFillsSelfParentChildrenAndArrayFields()
        {
            // Both objects are built with active false. The lookups below pass includeInactive
            // true so the inactive components are still found.
            GameObject weapon = Host.Build("Staff", go =>
            {
                go.AddComponent<ProjectileWeapon>();
                GameObject ritual = Host.Child(go, "Ritual", typeof(BloodRitual));
                Host.Child(ritual, "Slow", typeof(BoxCollider), typeof(StatusTriggerSlowBloodRitual));
            }, active: false);
            GameObject chest = Host.Build("Chest", go =>
            {
                go.AddComponent<DropChest>();
                Host.Child(go, "LidA", typeof(MeshRenderer), typeof(MaterialChanger));
                Host.Child(go, "LidB", typeof(MeshRenderer), typeof(MaterialChanger));
            }, active: false);

            var ritualComponent = weapon.GetComponentInChildren<BloodRitual>(true);
            var slow = weapon.GetComponentInChildren<StatusTriggerSlowBloodRitual>(true);
            // The ritual's projectileWeapon comes from its parent, statusTriggerSlow from its
            // child, and the slow trigger's TriggerCollider from its own object. The chest's
            // MaterialChangers array must hold both lids.
            Assert.Same(weapon.GetComponent<ProjectileWeapon>(), Host.Get<ProjectileWeapon>(ritualComponent, "projectileWeapon"));
            Assert.Same(slow, ritualComponent.statusTriggerSlow);
            Assert.Same(slow.GetComponent<Collider>(), Host.Get<Collider>(slow, "TriggerCollider"));
            Assert.Equal(2, chest.GetComponent<DropChest>().MaterialChangers.Length);
        }

        [Fact]
        public void ALateTrackerListenerHearsOfEarlierInstancesAndOfRemovals()
        {
            GameObject first = Host.Build("First", go => go.AddComponent<SphereCollider>().gameObject.AddComponent<PlayerPassthrough>());
            var added = new List<PlayerPassthrough>();
            var removed = new List<PlayerPassthrough>();

            // first exists before the listener registers, yet it must still be first in added.
            InstanceTracker<PlayerPassthrough>.RegisterListener(added.Add, removed.Add);
            GameObject second = Host.Build("Second", go => go.AddComponent<SphereCollider>().gameObject.AddComponent<PlayerPassthrough>());
            // Disabling first while the listener is registered reports it as removed. second is
            // disabled only after unregistering, so removed holds just first.
            first.GetComponent<PlayerPassthrough>().enabled = false;
            InstanceTracker<PlayerPassthrough>.UnregisterListener(added.Add, removed.Add);
            second.GetComponent<PlayerPassthrough>().enabled = false;

            Assert.Equal(new[] { first.GetComponent<PlayerPassthrough>(), second.GetComponent<PlayerPassthrough>() }, added);
            Assert.Equal(new[] { first.GetComponent<PlayerPassthrough>() }, removed);
        }
    }
}
