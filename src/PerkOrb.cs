/*
 * Represents an in-world pickup that grants either one level of a permanent perk or, once given an
 * equip perk type, one level of a special equip perk. A controller first calls one of the InitOrb
 * overloads, which sets what the orb grants and paints its icon. Activate then charges essence if
 * the orb is a vendor, raises the matching level in the player's stats, plays sound and screen
 * effects and raises GameSession's permanent-perk event. Deactivate and Reactivate flip the
 * animator, collider, light and flags so the same orb can be offered again. The static helpers
 * apply the same perk effects without an orb.
 */
using UnityEngine;
using PlayerLogic;
using UI;

public class PerkOrb : MonoBehaviour
{
    [SerializeField] Animator orbAnimator;
    [SerializeField] ParticleSystem particle;
    [SerializeField] Light colorLight;
    [SerializeField] Collider orbCollider;
    [SerializeField] EffectsPlayer effectsPlayer;
    [SerializeField] MeshRenderer iconCubeRenderer;
    [SerializeField] bool isPerkVendor;

    /// <summary>
    /// Only a successful Activate sets this, and only Reactivate clears it. Deactivate leaves it
    /// set, so a chosen orb reads true for both flags.
    /// </summary>
    public bool Activated { get; private set; }
    public bool Deactivated { get; private set; }
    public bool IsPerkVendor => isPerkVendor;
    public PerkDataPermanent.PermanentPerkType PerkOrbType { get; private set; }
    /// <summary>
    /// When this has a value, Activate grants this equip perk instead of PerkOrbType. Nothing in
    /// this class clears it, so a later permanent InitOrb does not undo it.
    /// </summary>
    public PerkDataEquip.EquipPerkType? SpecialPerkType { get; set; }

    /// <summary>
    /// Stored in Awake so that Reactivate can restore the scale after the animator, enabled by
    /// Deactivate, has changed it.
    /// </summary>
    Vector3 initialScale;

    void Awake()
    {
        initialScale = transform.localScale;
        colorLight.gameObject.SetActive(true);
    }

    public void ActivateLight()
    {
        colorLight.gameObject.SetActive(true);
    }

    public void InitOrb(PerkDataEquip.EquipPerkType equipPerkType)
    {
        SpecialPerkType = equipPerkType;
        Global.SetEquipPerkSprite(equipPerkType, null, iconCubeRenderer.material);
    }

    public void InitOrb(PerkDataPermanent.PermanentPerkType perkOrbType)
    {
        PerkOrbType = perkOrbType;
        Global.SetPermanentPerkSprite(PerkOrbType, null, iconCubeRenderer.material);
    }

    public void PlayEffect()
    {
        effectsPlayer.PlayEffect(transform.position);
    }

    /// <summary>
    /// Non-vendor orbs pass without any charge. A vendor orb compares essence with the cost. If
    /// essence is short, it plays the dash sound and refuses. Otherwise it deducts the cost
    /// (essence 30, cost 20 leaves 10) and marks the vendor used, which PerkVendor reads on later
    /// enables.
    /// </summary>
    bool PerkVendorCanBuy()
    {
        if (!isPerkVendor)
            return true;

        int cost = MathFormulas.GetPerkVendorCost();
        if (PlayerInventory.Essence < cost)
        {
            SoundBridge.Hooks.DashSfx.Play(transform);
            return false;
        }
        else
        {
            Player.PlayerInventory.AddEssence(-cost);
            Global.SessionProgressData.PerkVendorUsed = true;
            return true;
        }
    }
    /// <summary>
    /// Writes MaxLevel - 1 straight into the level table, so MaxLevel 5 stores 4. It runs only the
    /// immediate effects, not ActivatePersistentPerkEffects.
    /// </summary>
    public static void MaxPerkWithEffect(PerkDataPermanent permanentPerk)
    {
        SoundBridge.Hooks.OrbPickUpSfx.Play(Player.Transform.position);
        SoundBridge.Hooks.OrbPowerUpSfx.Play(Player.PlayerCam.transform.position);
        ScreenFXPlayer.PlayOrbPickupEffect();
        Player.PlayerStats.PermanentPerkLevels[permanentPerk.MyPermanentPerkType] = permanentPerk.MaxLevel - 1;
        ActivateImmediatePerkEffects(permanentPerk.MyPermanentPerkType);
        GameSession.InvokeActivatePermanentPerk(permanentPerk.MyPermanentPerkType);
    }

    /// <summary>
    /// Mirrors the special branch of Activate but without RefreshPerks or the event. The level
    /// rises on every call, while SpecialPerks holds each type once.
    /// </summary>
    public static void AddInnatePerkWithEffect(PerkDataEquip equipPerk)
    {
        SoundBridge.Hooks.OrbPickUpSfx.Play(Player.Transform.position);
        SoundBridge.Hooks.OrbPowerUpSfx.Play(Player.PlayerCam.transform.position);
        ScreenFXPlayer.PlayOrbSpecialPickupEffect();
        Player.PlayerStats.PerkLevels[equipPerk.myEquipPerkType]++;
        if (!Global.SessionProgressData.SpecialPerks.Contains(equipPerk.myEquipPerkType))
            Global.SessionProgressData.SpecialPerks.Add(equipPerk.myEquipPerkType);
    }

    public void Activate()
    {
        // The purchase check comes first, so a refused buy leaves Activated false and plays no
        // pickup effects.
        if (!PerkVendorCanBuy())
            return;

        Activated = true;

        SoundBridge.Hooks.OrbPickUpSfx.Play(Player.Transform.position);
        SoundBridge.Hooks.OrbPowerUpSfx.Play(Player.PlayerCam.transform.position);
        PlayEffect();
        if (!SpecialPerkType.HasValue)
            ScreenFXPlayer.PlayOrbPickupEffect();
        else
            ScreenFXPlayer.PlayOrbSpecialPickupEffect();

        // Raises the event with (PermanentPerkType)(-1) instead of a real perk type. Listeners
        // such as PerkOrbController ignore the argument and still react.
        if (SpecialPerkType.HasValue)
        {
            Player.PlayerStats.PerkLevels[SpecialPerkType.Value]++;
            if (!Global.SessionProgressData.SpecialPerks.Contains(SpecialPerkType.Value))
                Global.SessionProgressData.SpecialPerks.Add(SpecialPerkType.Value);

            Player.RefreshPerks();
            GameSession.InvokeActivatePermanentPerk((PerkDataPermanent.PermanentPerkType)(-1));
        }
        else
        {
            // The level is raised before the effects and the event, so health refreshes and
            // listeners see the new level.
            Player.PlayerStats.PermanentPerkLevels[PerkOrbType]++;
            ActivateImmediatePerkEffects(PerkOrbType);
            ActivatePersistentPerkEffects(PerkOrbType);
            GameSession.InvokeActivatePermanentPerk(PerkOrbType);
        }
    }

    /// <summary>
    /// Vitality and DevilsLuck refresh health. Alchemist adds a health potion unless the class is
    /// Vampire, always adds a wizard oil, and then clamps both. At a cap of 3, a fourth potion is
    /// cut back to 3. Other types do nothing here.
    /// </summary>
    static void ActivateImmediatePerkEffects(PerkDataPermanent.PermanentPerkType permanentPerkType)
    {
        switch (permanentPerkType)
        {
            case PerkDataPermanent.PermanentPerkType.Vitality:
            case PerkDataPermanent.PermanentPerkType.DevilsLuck:
                Player.PlayerHealth.RefreshHealth();
                break;
            case PerkDataPermanent.PermanentPerkType.Alchemist:
                if (Global.PlayerClass.MyType != PlayerClassData.PlayerClassType.Vampire)
                    Player.PlayerInventory.HealthPotions++;
                Player.PlayerInventory.WizardOils++;
                if (Player.PlayerInventory.HealthPotions > PlayerInventory.PotionMax)
                    Player.PlayerInventory.HealthPotions = PlayerInventory.PotionMax;
                if (Player.PlayerInventory.WizardOils > PlayerInventory.PotionMax)
                    Player.PlayerInventory.WizardOils = PlayerInventory.PotionMax;
                PotionUI.UpdatePotionCount();
                break;
        }
    }

    /// <summary>
    /// Only TemporalRift has a persistent effect. It is queued through DoAfterStart so the aura
    /// starts only after ProcController has started.
    /// </summary>
    public static void ActivatePersistentPerkEffects(PerkDataPermanent.PermanentPerkType permanentPerkType)
    {
        if (permanentPerkType == PerkDataPermanent.PermanentPerkType.TemporalRift)
            ProtectedSingletonBehavior<ProcController>.DoAfterStart(ProcController.ActivateTemporalRiftAura);
    }

    /// <summary>
    /// Turning off the collider stops the orb from being triggered again. Reactivate reverses each
    /// step, clears both flags and restores the scale.
    /// </summary>
    public void Deactivate()
    {
        orbAnimator.enabled = true;
        orbCollider.enabled = false;
        colorLight.gameObject.SetActive(false);
        Deactivated = true;
    }

    public void Reactivate()
    {
        orbAnimator.enabled = false;
        orbCollider.enabled = true;
        colorLight.gameObject.SetActive(true);
        Deactivated = false;
        Activated = false;
        transform.localScale = initialScale;
    }
}
