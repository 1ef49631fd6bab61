/*
 * Manages the player's weapons. Two static slots in AvailableWeaponContainers hold picked-up
 * weapons, and the singleton instance keeps the one currently in use in equippedWeaponContainer.
 * Most static entry points forward to the instance only when it exists. A pickup fills the first
 * empty slot, or replaces the slot in use by dropping its weapon on the floor. Then it equips the
 * new weapon through WeaponContainer, which applies stats, perks, procs and render layers and
 * undoes them on UnEquip. During attacks, DoActivateWeapon arms one hand's hitbox with rolled
 * damage and recolours its trail. VelocitySimulator is a separate helper that sums buffered
 * velocities as they decay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace PlayerLogic
{
    public class PlayerWeaponController : PlayerAttackController<PlayerWeaponController>
    {
        /// <summary>
        /// Returns null when no singleton instance exists.
        /// </summary>
        public static WeaponContainer EquippedWeaponContainer
        {
            get
            {
                if (!ProtectedSingletonBehavior<PlayerWeaponController>.Instance) return null;
                return ProtectedSingletonBehavior<PlayerWeaponController>.Instance.equippedWeaponContainer;
            }
        }

        /// <summary>
        /// Starts as an empty container that is not one of the two slots. The first pickup replaces
        /// it with a slot.
        /// </summary>
        private WeaponContainer equippedWeaponContainer = new WeaponContainer();

        /// <summary>
        /// Static, so the slots outlive the instance until ProcessDestroy replaces them. SwapWeapon
        /// only handles indices 0 and 1.
        /// </summary>
        public static List<WeaponContainer> AvailableWeaponContainers = new List<WeaponContainer>
        {
            new WeaponContainer(),
            new WeaponContainer(),
        };

        /// <summary>
        /// False when there is no instance.
        /// </summary>
        public static bool IsRapidFire => ProtectedSingletonBehavior<PlayerWeaponController>.Instance && ProtectedSingletonBehavior<PlayerWeaponController>.Instance.RapidFire;
        public static bool UsingSpellWeapon => EquippedWeaponContainer.Equipped && EquippedWeaponContainer.WeaponPickUp.ProjectileWeapon;
        public static bool UsingThrustingWeapon => EquippedWeaponContainer.Equipped && EquippedWeaponContainer.WeaponPickUp.MyAttackType == WeaponPickUp.WeaponAttackType.Thrust;
        public static bool UsingWhirlwindWeapon => EquippedWeaponContainer.Equipped && EquippedWeaponContainer.WeaponPickUp.MyAttackType == WeaponPickUp.WeaponAttackType.Whirlwind;
        public static bool UsingDualWieldWeapon => EquippedWeaponContainer.Equipped && EquippedWeaponContainer.WeaponPickUp.DualWield;
        public static bool UsingShieldWeapon => EquippedWeaponContainer.Equipped && EquippedWeaponContainer.WeaponPickUp.OneHandShield;
        /// <summary>
        /// Index of the slot last picked into or swapped to. IndexOf gives -1 if the equipped
        /// container is not in the list.
        /// </summary>
        public static int SwapWeaponIndex { get; private set; }

        /// <summary>
        /// Scales the base multiplier by the WeaponMastery permanent perk's SecondaryPercentValue.
        /// </summary>
        protected override float GetBaseDamageMultiplier() => base.GetBaseDamageMultiplier() * Global.GetPermanentPerkData(PerkDataPermanent.PermanentPerkType.WeaponMastery).SecondaryPercentValue;

        /// <summary>
        /// Hit damage plus the attack bonus for the content's coefficient, times the multiplier,
        /// floored. For example, 10 + 2 with a multiplier of 1.25 gives 15. With no instance the
        /// multiplier is 0, so the result is 0.
        /// </summary>
        public static int GetWeaponContentDamage(WeaponContent weaponContent)
        {
	        float baseDamage = weaponContent.HitData.Damage + PlayerStats.GetAttackBonus(weaponContent.AttackCoefficient);
	        float multiplier = ProtectedSingletonBehavior<PlayerWeaponController>.Instance ? ProtectedSingletonBehavior<PlayerWeaponController>.Instance.GetBaseDamageMultiplier() : 0.0f;
	        return Mathf.FloorToInt(baseDamage * multiplier);
        }

        /// <summary>
        /// Replaces the static slots with two empty containers when the instance is destroyed, so a
        /// later instance starts with no weapons.
        /// </summary>
        protected override void ProcessDestroy() => AvailableWeaponContainers = new List<WeaponContainer>
        {
            new WeaponContainer(),
            new WeaponContainer(),
        };

		public static void ActivateWeapon(bool activate, bool rightWeapon = false, bool heavyStrike = false, bool thrust = false, bool rapidFire = false)
        {
            if (ProtectedSingletonBehavior<PlayerWeaponController>.Instance)
                ProtectedSingletonBehavior<PlayerWeaponController>.Instance.DoActivateWeapon(activate, rightWeapon, heavyStrike, thrust, rapidFire);
        }

        /// <summary>
        /// Does nothing when unarmed. The trail is cleared when a swing starts so that the new
        /// trail does not join the previous swing. Only one hand is processed: rightWeapon selects
        /// the main hand, otherwise the off hand.
        /// </summary>
        private void DoActivateWeapon(bool activate, bool rightWeapon, bool heavyStrike, bool thrust, bool rapidFire)
        {
            if (!equippedWeaponContainer.Equipped) return;

            ActivateAttack(activate, rightWeapon, heavyStrike, thrust, rapidFire);

            if (activate)
                ClearWeaponTrail(rightWeapon);

            void ProcessWeapon(WeaponContent content)
            {
	            if (content.MeleeWeaponTrail)
	            {
		            // Keeps the trail colour seen on the first activation. It then picks the swing
		            // colour: power swing for heavy strikes, otherwise infusion colour when
		            // infused, otherwise the regular colour.
		            Color initialTrailColor = equippedWeaponContainer.InitialTrailColor ?? content.MeleeWeaponTrail.initialColor;
		            equippedWeaponContainer.InitialTrailColor = new Color?(initialTrailColor);
		            content.MeleeWeaponTrail.initialColor = heavyStrike ? GlobalColorData.PowerSwingTrailColor : Player.WeaponInfused ? GlobalColorData.WeaponInfusionColor : GlobalColorData.RegularSwingColor;
		            content.MeleeWeaponTrail.emit = activate;
	            }
	            if (content.weaponHitbox)
	            {
		            if (activate)
		            {
			            var hitData = content.HitData;
			            hitData.Source = HitDetection.HitSource.Player;
			            float damage = GetWeaponContentDamage(content);
			            // The crit roll may raise damage through the ref parameter before it is
			            // floored into the hit data.
			            hitData.Crit = PlayerStats.RollAndProcessCrit(ref damage);
			            hitData.Damage = Mathf.FloorToInt(damage);
			            hitData.Force *= GetBaseForceMultiplier();
			            content.weaponHitbox.Activate(hitData);

						// Rapid fire skips the swing sound.
						if (!rapidFire) EquippedWeaponContainer.WeaponPickUp.SwingSfx.Play(content.WeaponTransform);

			            if (heavyStrike) ProcHeavyStrikeSpell(rightWeapon);
		            }
		            else
			            content.weaponHitbox.Deactivate();
		            // Spell weapons that use active frames fire only when a heavy strike activates
		            // and CanCast passes. Any other call, including deactivation, stops the cast.
		            if (UsingSpellWeapon)
		            {
			            var projectileWeapon = equippedWeaponContainer.ProjectileWeapon;
			            if (projectileWeapon.UseActiveFrames)
			            {
				            if (activate && heavyStrike && CanCast())
					            projectileWeapon.FireWeapon(false);
				            else projectileWeapon.StopCast();
			            }
		            }
	            }
            }

	        ProcessWeapon(rightWeapon ? equippedWeaponContainer.MainHandContent : equippedWeaponContainer.OffHandContent);
        }

        /// <summary>
        /// Clears one hand's trail; the main hand when rightWeapon is true. stopEmitting also turns
        /// emission off.
        /// </summary>
        public static void ClearWeaponTrail(bool rightWeapon, bool stopEmitting = false)
        {
	        if (!EquippedWeaponContainer.Equipped) return;

	        void ProcessWeaponTrail(WeaponContent content)
	        {
		        if (!content.MeleeWeaponTrail) return;
		        content.MeleeWeaponTrail.Clear();
		        if (stopEmitting) content.MeleeWeaponTrail.emit = false;
	        }
	        
	        ProcessWeaponTrail(rightWeapon ? EquippedWeaponContainer.MainHandContent : EquippedWeaponContainer.OffHandContent);
        }

        /// <summary>
        /// Reads the equipped weapon's interval and both hitboxes, and passes the off-hand hitbox
        /// before the main-hand one.
        /// </summary>
        public static void UpdateRapidFire(ref float timestamp)
        {
            if (!ProtectedSingletonBehavior<PlayerWeaponController>.Instance) return;
            var interval = EquippedWeaponContainer.WeaponPickUp.RapidFireInterval;
            var mainHandHitbox = EquippedWeaponContainer.MainHandContent.weaponHitbox;
            var offHandHitbox = EquippedWeaponContainer.OffHandContent.weaponHitbox;
            ProtectedSingletonBehavior<PlayerWeaponController>.Instance.UpdateRapidFire(ref timestamp, interval, offHandHitbox, mainHandHitbox);
        }

        /// <summary>
        /// Leaves emission untouched right after a block. Otherwise it turns the infusion glow
        /// (rate .5) and hand effects on or off to match Player.WeaponInfused.
        /// </summary>
        public static void UpdateWeaponInfusionEmission()
        {
            if (Player.JustBlocked) return;
            if (!Player.WeaponInfused) 
            {
                Player.ActivateWeaponInfusionHandEffects(false);
                SetEmission(null, false);
                return;
            }

            SetEmission(GlobalColorData.WeaponInfusionColor, true, .5f, false);
            Player.ActivateWeaponInfusionHandEffects(true);
        }

        /// <summary>
        /// Only weapons without active frames cast here; active-frame weapons fire from
        /// DoActivateWeapon instead.
        /// </summary>
        public static void CastSpell()
        {
            var projectileWeapon = EquippedWeaponContainer.ProjectileWeapon;
            if (!CanCast() || projectileWeapon.UseActiveFrames)
                return;
            projectileWeapon.FireWeapon(false);
        }

        /// <summary>
        /// Needs a projectile weapon, an equipped slot, an instance and a heavy strike. Warlocks
        /// must also be in a whirlwind.
        /// </summary>
        public static bool CanCast()
        {
            return (EquippedWeaponContainer.ProjectileWeapon && EquippedWeaponContainer.Equipped 
                 && ProtectedSingletonBehavior<PlayerWeaponController>.Instance && ProtectedSingletonBehavior<PlayerWeaponController>.Instance.HeavyStrike
				 && (Global.PlayerClass.MyType != PlayerClassData.PlayerClassType.Warlock || PlayerActionLogic.PlayerActionController.InWhirlwind));
        }

        public static void PickUpWeapon(Transform weaponTransform, bool showTutorialPrompt = true)
        {
	        if (ProtectedSingletonBehavior<PlayerWeaponController>.Instance)
		        ProtectedSingletonBehavior<PlayerWeaponController>.Instance.DoPickUpWeapon(weaponTransform, showTutorialPrompt);
        }

        /// <summary>
        /// The action is cancelled and the current weapon unequipped, then a target slot is chosen.
        /// If that slot already holds a weapon, the weapon is dropped in front of the player, and
        /// destroyed in the graveyard. The new pickup then fills the slot, is equipped, and its
        /// trails and shadows are set up for first-person use.
        /// </summary>
        private void DoPickUpWeapon(Transform weaponTransform, bool showTutorialPrompt = true)
        {
	        void Setup(WeaponContent content)
	        {
		        if (content.MeleeWeaponTrail)
		        {
			        content.MeleeWeaponTrail.customSpace = Player.PlayerCam.transform;
			        content.MeleeWeaponTrail.enabled = true;
			        content.MeleeWeaponTrail.emit = false;
		        }
		        if (content.MeshRenderer) content.MeshRenderer.shadowCastingMode = ShadowCastingMode.Off;
	        }
	        void Reset(WeaponContent content)
	        {
		        if (content.weaponHitbox) content.weaponHitbox.Deactivate();
		        if (content.MeshRenderer) content.MeshRenderer.shadowCastingMode = ShadowCastingMode.On;
		        if (content.MeleeWeaponTrail)
		        {
			        content.MeleeWeaponTrail.enabled = false;
			        content.MeleeWeaponTrail.emit = false;
			        content.MeleeWeaponTrail.Clear();
		        }
	        }
	        // First slot with no pickup. When both are full the slot in use is reused, so the held
	        // weapon is the one dropped.
	        WeaponContainer GetNextAvailableWeaponContainer()
	        {
		        foreach (var weaponContainer in AvailableWeaponContainers)
			        if (weaponContainer.WeaponPickUp == null)
				        return weaponContainer;
		        return equippedWeaponContainer;
	        }

	        PlayerActionLogic.PlayerActionController.CancelAction();
	        if (!equippedWeaponContainer.IsEmpty && equippedWeaponContainer.Equipped)
		        equippedWeaponContainer.UnEquip();

	        equippedWeaponContainer = GetNextAvailableWeaponContainer();

	        if (!equippedWeaponContainer.IsEmpty)
	        {
		        // Captured before Drop clears WeaponPickUp, so the dropped object can still be
		        // destroyed afterwards.
		        var oldWeaponPickUpTransform = equippedWeaponContainer.IsEmpty ? null : equippedWeaponContainer.WeaponPickUp.transform;
		        // Stops coroutines running on this instance, including the DelayedCastAllSpells
		        // loop.
		        StopAllCoroutines();
		        // Re-enables the collider and restarts the glow so the dropped weapon can be seen
		        // and picked up again.
		        equippedWeaponContainer.WeaponPickUp.GetComponent<Collider>().enabled = true;
		        var lerp = equippedWeaponContainer.WeaponPickUp.GetComponent<EmissionLerp>();
		        if (lerp != null)
		        {
			        lerp.SetEndColor(lerp.DefaultColor);
			        lerp.LerpTime = 1f;
			        lerp.StartEmitting();
		        }

		        // Turns off both hands' hitboxes and trails and restores shadow casting for the
		        // floor copy.
		        Reset(equippedWeaponContainer.MainHandContent);
		        Reset(equippedWeaponContainer.OffHandContent);

		        DropItemInFrontOfPlayer(equippedWeaponContainer.WeaponPickUp.transform, WeaponPickUp.FloorRestingRotation);
		        TempObjects.ParentToActiveContainer(equippedWeaponContainer.WeaponPickUp.transform);
		        equippedWeaponContainer.WeaponPickUp.transform.localScale = equippedWeaponContainer.WeaponPickUp.InitialScale;
		        equippedWeaponContainer.WeaponPickUp.ShowItemHighlight(true);
		        // Unequips and empties the slot, leaving it ready to be filled below.
		        equippedWeaponContainer.Drop();
		        if (oldWeaponPickUpTransform != null && GraveyardController.Active)
			        DestroyWeapon(oldWeaponPickUpTransform);
	        }

	        equippedWeaponContainer.WeaponPickUp = weaponTransform.GetComponent<WeaponPickUp>();
	        equippedWeaponContainer.ProjectileWeapon = equippedWeaponContainer.WeaponPickUp.ProjectileWeapon;
	        var weaponRenderer = equippedWeaponContainer.MainHandContent.MeshRenderer;
	        // Prefers the override colour property when the main hand's shared material has one,
	        // otherwise the material's colour.
	        equippedWeaponContainer.InitialMaterialColor = weaponRenderer.sharedMaterial.HasColor(GlobalColorData.OverrideColorID)
		        ? weaponRenderer.sharedMaterial.GetColor(GlobalColorData.OverrideColorID)
		        : weaponRenderer.sharedMaterial.color;

	        // Turns off the held weapon's collider and floor glow.
	        weaponTransform.GetComponent<Collider>().enabled = false;
	        if (weaponTransform.GetComponent<EmissionLerp>() != null)
		        weaponTransform.GetComponent<EmissionLerp>().StopEmitting();

	        equippedWeaponContainer.Equip();
	        equippedWeaponContainer.WeaponPickUp.ShowItemHighlight(false);

	        PlayerIKController.PlayIKAnimation("Swap");
	        PlaySwapSfx();

	        // Runs after Equip. Trails are enabled in camera space without emitting until a swing,
	        // and the held mesh casts no shadow.
	        Setup(equippedWeaponContainer.MainHandContent);
	        Setup(equippedWeaponContainer.OffHandContent);

	        SwapWeaponIndex = AvailableWeaponContainers.IndexOf(equippedWeaponContainer);
	        UI.EquipmentSlotUI.UpdateWeaponAndEquipmentSlots();
	        if (showTutorialPrompt)
		        UI.ContextController.ActivateStatsTutorialPrompt();
        }

        public static void PickUpStartingWeapon()
        {
	        // Enigma replaces the class weapon with a random class-filtered spawnable. A null
	        // result leaves the player unarmed.
	        WeaponPickUp weaponPerfab = Global.PlayerClass.StartingWeapon;

	        if (Global.PlayerClass.MyType == PlayerClassData.PlayerClassType.Enigma)
		        weaponPerfab = LootController.ClassFilteredSpawnableWeapons[Random.Range(0, LootController.ClassFilteredSpawnableWeapons.Count)].SpawnableTransform.GetComponent<WeaponPickUp>();

	        if (weaponPerfab == null)
	        {
		        PlayerIKController.SetActiveWeapon(null);
		        return;
	        }

	        WeaponPickUp weaponPickUp = Instantiate(weaponPerfab);

	        // Every class but Martyr gets its starting level overridden with -10.
	        if (Global.PlayerClass.MyType != PlayerClassData.PlayerClassType.Martyr)
		        weaponPickUp.OverrideStartingLevel(-10);

	        weaponPickUp.SetUp();
	        // Equips without the stats tutorial prompt.
	        PickUpWeapon(weaponPickUp.transform, false);
        }

        /// <summary>
        /// Staff sound when a projectile weapon is equipped, the weapon sound for other equipped
        /// weapons, and the unarmed sound otherwise.
        /// </summary>
        public static void PlaySwapSfx()
        {
	        if (EquippedWeaponContainer.Equipped && EquippedWeaponContainer.WeaponPickUp.ProjectileWeapon != null)
		        SoundBridge.Hooks.StaffPickUpSfx.Play(Player.Transform.position);
	        else if (EquippedWeaponContainer.Equipped)
		        SoundBridge.Hooks.WeaponPickUpSfx.Play(Player.Transform.position);
	        else
		        SoundBridge.Hooks.UnarmedSfx.Play(Player.Transform.position);
        }

        public static void SwapEquippedWeapon(WeaponContainer weaponContainer)
        {
	        if (ProtectedSingletonBehavior<PlayerWeaponController>.Instance)
		        ProtectedSingletonBehavior<PlayerWeaponController>.Instance.DoSwapEquippedWeapon(weaponContainer);
        }

        /// <summary>
        /// An empty target, or the target already equipped, acts as an unequip. The current weapon
        /// is put away with a sound and the IK weapon is cleared. For example, swapping to slot 0
        /// while slot 0 is equipped unequips it, and doing it again re-equips it. Otherwise the
        /// current weapon is unequipped and the target equipped.
        /// </summary>
        private void DoSwapEquippedWeapon(WeaponContainer weaponContainer)
        {
	        if (weaponContainer.IsEmpty || equippedWeaponContainer == weaponContainer && equippedWeaponContainer.Equipped)
	        {
		        if (!equippedWeaponContainer.IsEmpty && equippedWeaponContainer.Equipped)
		        {
			        equippedWeaponContainer.UnEquip();
			        SoundBridge.Hooks.ReadyShieldSfx.Play(Player.PlayerCam.transform.position);
			        PlayerIKController.SetActiveWeapon(null);
		        }
		        return;
	        }

	        equippedWeaponContainer.UnEquip();
	        weaponContainer.Equip();
	        weaponContainer.WeaponPickUp.ShowItemHighlight(false);
	        equippedWeaponContainer = weaponContainer;
        }

        /// <summary>
        /// Ignored while the player is dead. The slot holding this transform is emptied, cancelling
        /// the action first if it was equipped. The object is destroyed even when no slot matched,
        /// and perks are refreshed afterwards.
        /// </summary>
        public static void DestroyWeapon(Transform weaponTransform)
        {
			if (Player.IsDead) return;
            foreach (var weaponContainer in AvailableWeaponContainers)
                if (!weaponContainer.IsEmpty && weaponContainer.WeaponPickUp.transform == weaponTransform)
                { 
                    if (weaponContainer.Equipped) PlayerActionLogic.PlayerActionController.CancelAction();
                    weaponContainer.Drop();
                    break;
                }
            Destroy(weaponTransform.gameObject);
			Player.RefreshPerks();
        }

        public static void SetEmission(Color? color, bool emit, float rate = -1.0f, bool startFull = false)
        {
            if (ProtectedSingletonBehavior<PlayerWeaponController>.Instance) 
                ProtectedSingletonBehavior<PlayerWeaponController>.Instance.DoWeaponEmission(color, emit, rate, startFull);
        }

        /// <summary>
        /// When unarmed the body emission is used instead of the weapon's. A null colour falls back
        /// to the default. Any rate above -1 becomes the lerp time, otherwise 1.
        /// </summary>
        private void DoWeaponEmission(Color? color, bool emit, float rate = -1.0f, bool startFull = false)
        {
            var emissionLerp = !equippedWeaponContainer.Equipped ? Player.BodyWeaponEmissionLerp : equippedWeaponContainer.WeaponPickUp.EmissionLerp;
            emissionLerp.SetEndColor(color ?? emissionLerp.DefaultColor);
            if (emit)
            {
                emissionLerp.LerpTime = rate > -1.0f ? rate : 1.0f;
                emissionLerp.StartEmitting(startFull);
            }
            else emissionLerp.StopEmitting();
        }

        public static void DropItemInFrontOfPlayer(Transform itemTransform, Quaternion rot)
        {
            // The camera forward is flattened, then the item is offset 0.15 along it and 0.05 up.
            var forward = Player.PlayerCam.transform.forward; forward.y = 0f;
            var forwardOffset = (forward * .15f) + (Vector3.up * 0.05f);
            var offsetPosition = Player.Transform.position + forwardOffset;
            var euler = rot.eulerAngles; euler.y = Player.PlayerCam.transform.eulerAngles.y;
            var rotation = Quaternion.Euler(euler);

            // On a floor hit the item sits 0.01 off the surface along the normal and is turned
            // toward the player. Without a hit it keeps the offset position and takes the camera's
            // yaw.
            if (LayerUtility.GetFloorTrackingHit(offsetPosition, out RaycastHit hit))
            {
                itemTransform.position = hit.point + hit.normal * 0.01f;
                var dirToPlayer = Player.Transform.position - hit.point; dirToPlayer.y = 0f;
                itemTransform.transform.rotation = Quaternion.LookRotation(dirToPlayer, hit.normal) * rot;
            }
            else
            {
                itemTransform.position = Player.Transform.position + forwardOffset;
                itemTransform.rotation = rotation;
            }
        }

        public static void CastAllSpells()
        {
	        if (ProtectedSingletonBehavior<PlayerWeaponController>.Exists)
		        ProtectedSingletonBehavior<PlayerWeaponController>.Instance.StartCoroutine(DelayedCastAllSpells());
        }

        /// <summary>
        /// Fires every non-active-frame spell weapon in the slots, waiting 0.25 s after each slot,
        /// empty ones included.
        /// </summary>
        private static IEnumerator DelayedCastAllSpells()
        {
	        foreach (var weaponContainer in AvailableWeaponContainers)
	        {
		        if (!weaponContainer.IsEmpty)
		        {
			        if (weaponContainer.WeaponPickUp.ProjectileWeapon && !weaponContainer.WeaponPickUp.ProjectileWeapon.UseActiveFrames)
						weaponContainer.WeaponPickUp.ProjectileWeapon.FireWeapon(true);
		        }
		        yield return new WaitForSeconds(.25f);
	        }
        }

        /// <summary>
        /// True when a slot other than the equipped one holds a weapon.
        /// </summary>
        public static bool CanSwapWeapon()
        {
	        foreach (var weaponContainer in AvailableWeaponContainers)
		        if (EquippedWeaponContainer != weaponContainer && !weaponContainer.IsEmpty)
			        return true;
	        return false;
        }

        /// <summary>
        /// Toggles between slots 0 and 1 only when the other slot is filled. Any other index, such
        /// as -1, does nothing.
        /// </summary>
        public static void SwapWeapon()
        {
	        switch (SwapWeaponIndex)
	        {
		        case 0:
			        if (!AvailableWeaponContainers[1].IsEmpty)
			        {
				        SwapWeapon(1);
				        return;
			        }
			        break;
		        case 1:
			        if (!AvailableWeaponContainers[0].IsEmpty)
				        SwapWeapon(0);
			        break;
	        }
        }

        /// <summary>
        /// Routed through SwapEquippedWeapon, so passing the equipped slot's index unequips it.
        /// </summary>
        public static void SwapWeapon(int index)
        {
	        SwapWeaponIndex = index;
	        SwapEquippedWeapon(AvailableWeaponContainers[SwapWeaponIndex]);
	        UI.EquipmentSlotUI.UpdateWeaponAndEquipmentSlots();
	        PlayerRaycast.ClearLastInteractive();
        }
        
        /// <summary>
        /// Passes the current index, which DoSwapEquippedWeapon treats as an unequip, or a re-equip
        /// when nothing is equipped.
        /// </summary>
        public static void UnequipWeapon()
        {
	        SwapWeapon(SwapWeaponIndex);
        }
    }

    /// <summary>
    /// One weapon slot. Equip and UnEquip return early when already in that state, so stats, perks
    /// and layers are applied and removed only once.
    /// </summary>
    public class WeaponContainer
    {
	    public bool Equipped { get; private set; }
        public WeaponPickUp WeaponPickUp { get; set; }
        public ProjectileWeapon ProjectileWeapon { get; set; }
        public WeaponContent MainHandContent => WeaponPickUp ? WeaponPickUp.WeaponContentMainHand : null;
        public WeaponContent OffHandContent => WeaponPickUp ? WeaponPickUp.WeaponContentOffHand : null;
        public Color? InitialTrailColor { get; set; }
        public Color InitialMaterialColor { get; set; }
        public int WeaponLevel => !IsEmpty ? WeaponPickUp.ItemLevel : 0;
        public bool IsEmpty => WeaponPickUp == null;

        /// <summary>
        /// Original layers of the weapon's transforms, recorded on Equip and restored on UnEquip.
        /// </summary>
        private Dictionary<Transform, int> transformLayerDictionary = new Dictionary<Transform, int>();

        public void Equip()
        {
	        void PrepareContent(WeaponContent content)
	        {
		        if (!content.MeleeWeaponTrail) return;
		        content.MeleeWeaponTrail.Clear();
		        content.MeleeWeaponTrail.enabled = true;
	        }

	        if (Equipped) return;
            Equipped = true;

            // Passes false on equip and true on unequip, the reverse of what UnEquip passes.
            PlayerStats.ProcessEquippedStats(false, WeaponPickUp.ItemStats);
			Player.RefreshPerks();
			ProcController.UpdateEquippedPlayerProcs(WeaponLevel);

            PrepareContent(MainHandContent);
            PrepareContent(OffHandContent);

            if (ProjectileWeapon) ProjectileWeapon.Initialize();

            WeaponPickUp.gameObject.SetActive(true);
            Player.RemoveFromRoomCulling(WeaponPickUp.gameObject);
            transformLayerDictionary.Clear();
            // Covers inactive children as well. Post-processing-ignoring objects move to the
            // player variant unless tagged RetainLayer, and the rest move to the player layer.
            // Clearing first keeps Add from meeting a duplicate key.
            foreach (var transform in WeaponPickUp.GetComponentsInChildren<Transform>(true))
            {
	            if (transform.gameObject.layer == LayerUtility.IgnorePostProcessingLayer)
	            {
		            if(!transform.gameObject.CompareTag("RetainLayer"))
		            {
			            transform.gameObject.layer = LayerUtility.PlayerIgnorePostProcessingLayer;
			            transformLayerDictionary.Add(transform, LayerUtility.IgnorePostProcessingLayer);
		            }
	            }
	            else
	            {
		            transformLayerDictionary.Add(transform, transform.gameObject.layer);
		            transform.gameObject.layer = LayerUtility.PlayerLayer;
	            }
            }
            PlayerIKController.SetActiveWeapon(this);
        }

        public void UnEquip()
        {
	        void Reset(WeaponContent content)
	        {
		        if (content.MeshRenderer)
			        MaterialPropertyBlockHelper.SetMaterialColor(content.MeshRenderer,Player.EmissionColor, Color.clear);
		        if (content.MeleeWeaponTrail)
			        content.MeleeWeaponTrail.enabled = false;
		        // Reparents the weapon parts under the pickup and restores their initial
		        // transform.
		        if (content.WeaponTransform) content.WeaponTransform.SetParent(WeaponPickUp.transform);
		        content.ApplyInitialTransformValues();
	        }

	        if (!Equipped) return;
            Equipped = false;
            
            PlayerStats.ProcessEquippedStats(true, WeaponPickUp.ItemStats);
			Player.RefreshPerks();
			ProcController.UpdateEquippedPlayerProcs(WeaponLevel);

			WeaponPickUp.gameObject.SetActive(false);
            if (ProjectileWeapon) ProjectileWeapon.DeInitialize();
            Reset(MainHandContent);
            Reset(OffHandContent);
            
            // Restores recorded layers, skipping transforms that have been destroyed.
            foreach (var kvp in transformLayerDictionary)
                if (kvp.Key != null) kvp.Key.gameObject.layer = kvp.Value;
            transformLayerDictionary.Clear();
        }

        /// <summary>
        /// UnEquip deactivates the pickup, so it is reactivated here and returned to room culling
        /// before the slot forgets it. The projectile component is disabled.
        /// </summary>
        public void Drop()
        {
            UnEquip();
            if (WeaponPickUp)
            {
	            WeaponPickUp.gameObject.SetActive(true);
	            Player.AddToRoomCulling(WeaponPickUp.gameObject);
                WeaponPickUp = null;
            }
            if (ProjectileWeapon != null)
            {
                ProjectileWeapon.enabled = false;
                ProjectileWeapon = null;
            }
        }
    }

    public class VelocitySimulator
    {
	    private const int BufferMax = 100;
        private readonly List<Vector3> velocityBuffer = new List<Vector3>();

        public void AddToVelocityBuffer(Vector3 velocity, float targetSpeed)
        {
	        // Drops the oldest entry once more than 100 are held, so the buffer peaks at 101.
	        if (velocityBuffer.Count > 0 && velocityBuffer.Count > BufferMax)
		        velocityBuffer.RemoveAt(0);
            velocityBuffer.Add(velocity * targetSpeed);
        }

        public void ClearBuffer() => velocityBuffer.Clear();

        /// <summary>
        /// Each entry adds lerp times itself, then decays toward zero by lerp. For example, with
        /// deltaTime 0.02 and acceleration 15, lerp is 0.3, so (10,0,0) adds 3 and decays to 7.
        /// Vector3.Lerp clamps, so a lerp of 1 or more zeroes the entries after they are summed.
        /// </summary>
        public void ProcessVelocityBuffer(out Vector3 currentDirection, float acceleration = 15.0f)
        {
            float lerp = Time.deltaTime * acceleration;
            currentDirection = Vector3.zero;
            for (int i = 0; i < velocityBuffer.Count; i++)
            {
                currentDirection += lerp * velocityBuffer[i];
                velocityBuffer[i] = Vector3.Lerp(velocityBuffer[i], Vector3.zero, lerp);
            }
        }
    }
}
