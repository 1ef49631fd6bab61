/*
 * Hit-reacting limb. Initialize gives the limb optional health and hit colours. While enabled,
 * hits confirmed by the hurtbox reach TakeDamage, which flashes the limb, tints it toward the
 * damage colour as health falls and calls Sever when health runs out. Sever either turns this
 * rigidbody into a loose ragdoll piece or swaps in a separate severed-limb object, then disables
 * the component and raises SeverEvent.
 */
using System;
using System.Linq;
using HitDetection;
using JetBrains.Annotations;
using UnityEngine;
using Random = UnityEngine.Random;
using Utility.Attribute;

[RequireComponent(typeof(Rigidbody), typeof(HitFlash), typeof(Hurtbox))]
public class BodyPart : MonoBehaviour
{
    [SerializeField]
    [GetComponent(SearchMode.Self)]
    private Hurtbox hurtbox;

    [GetComponent(SearchMode.Self)]
    [SerializeField]
    private Hitbox hitbox;

    [SerializeField]
    [GetComponent(SearchMode.Self)]
    private HitFlash hitFlash;

    [SerializeField]
    [GetComponent(SearchMode.Self)]
    private Rigidbody myRigidbody;

    [SerializeField]
    private Rigidbody severedLimb;

    [SerializeField]
    private Collider[] severedLimbColliders;

    [SerializeField]
    private Renderer[] severedLimbRenderers;

    [SerializeField]
    private GameObject[] objectsShownOnSever;

    [SerializeField]
    private GameObject[] objectsHiddenOnSever;

    private HealthData healthData;

    /// <summary>
    /// Starts with an empty handler so it can be raised without a null check.
    /// </summary>
    public event Action<BodyPart> SeverEvent = _ => { };

    private const float SeveredLimbDrag = 2.5f;

    private const float SeveredLimbAngularDrag = 0.75f;

    private HitColorData HitColorData { get; set; }

    public Hurtbox Hurtbox => hurtbox;

    public bool IsSevered { get; private set; }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawSphere(transform.position, 0.005f);
    }

    private void OnValidate()
    {
        // In the editor, refills the severed limb's renderer and collider arrays from its
        // children.
        if (!severedLimb)
            return;

        severedLimbRenderers = severedLimb.GetComponentsInChildren<Renderer>();
        severedLimbColliders = severedLimb.GetComponentsInChildren<Collider>();
    }

    private void OnEnable()
    {
        // Pairs with the unsubscribe in OnDisable; Sever disables the component, so a severed part
        // stops receiving hits.
        hurtbox.ConfirmHitEvent += OnConfirmHit;
    }

    private void OnDisable()
    {
        hurtbox.ConfirmHitEvent -= OnConfirmHit;
    }

    public void Initialize(int health, HitColorData hitColorData)
    {
        // A health of zero or less leaves healthData null, so the part still flashes when hit but
        // never loses health or severs from damage.
        if (health > 0)
            healthData = new HealthData(health);

        hitFlash.Initialize(Shader.PropertyToID(hitColorData.BaseColorProperty), Shader.PropertyToID(hitColorData.EmissionColorProperty));
        HitColorData = hitColorData;

        // When the limb is this rigidbody, the passthrough setup happens in Sever instead.
        if (severedLimb == myRigidbody)
            return;

        foreach (Collider severedLimbCollider in severedLimbColliders)
        {
            // The separate severed limb's colliders are set up ahead of time, before that limb is
            // ever shown.
            PlayerPassthrough.EnablePassthrough(severedLimbCollider, true);
        }
    }

    private static void ApplySeveredLimbPhysics(Rigidbody limbRigidbody)
    {
        // Moves the limb into the temporary container, turns on gravity and drag, gives it a
        // random spin and destroys it after ten seconds.
        TempObjects.ParentToActiveContainer(limbRigidbody.transform);
        limbRigidbody.isKinematic = false;
        limbRigidbody.useGravity = true;
        limbRigidbody.drag = SeveredLimbDrag;
        limbRigidbody.angularDrag = SeveredLimbAngularDrag;
        limbRigidbody.AddTorque(Random.insideUnitSphere, ForceMode.Impulse);

        Destroy(limbRigidbody.gameObject, 10f);
    }

    public void Flash(Color color)
    {
        if (IsSevered)
            return;

        hitFlash.Flash(color);
    }

    public void SetColor(Color color)
    {
        hitFlash.SetBaseColors(color);
        LerpBaseColor();
    }

    public void ReplenishHealth()
    {
        healthData.ReplenishHealth(1f);
        LerpBaseColor();
    }

    public void Sever()
    {
        if (IsSevered)
            return;

        // Depletes health so the tint and health state match a severed limb even when Sever is
        // called directly.
        healthData?.DepleteHealth();
        if (HitColorData)
            hitFlash.LerpBaseColor(HitColorData.DamageColorData, 1f);

        bool isLimbSevered = false;
        // Two cases follow: the limb is this rigidbody, or it is a separate object. With no
        // severed limb assigned, neither runs and only the steps after them apply.
        if (severedLimb == myRigidbody)
        {
            //This is a rigidbody limb, so we will detach all its joints untouched with other things and trigger a ragdoll
            hurtbox.DetachRigidbodies();
            ApplySeveredLimbPhysics(myRigidbody);

            //We still need to disable all the limb colliders to prevent it from colliding with other limbs
            foreach (Collider limbCollider in hurtbox.MyColliders)
            {
                if (!limbCollider)
                    continue;

                PlayerPassthrough.EnablePassthrough(limbCollider, true);
            }
        }
        else if (severedLimb)
        {
            //Disable limb's colliders and enable the severed limb
            foreach (Collider limbCollider in hurtbox.MyColliders)
            {
                if (!limbCollider)
                    continue;

                limbCollider.enabled = false;
            }

            foreach (Renderer severedLimbRenderer in severedLimbRenderers)
            {
                if (!severedLimbRenderer)
                    continue;
                // Copies the current tint onto the severed limb's renderers so it looks the same
                // as the part it replaces.
                hitFlash.MatchWithTargetBaseColor(severedLimbRenderer);
            }

            severedLimb.gameObject.SetActive(true);

            ApplySeveredLimbPhysics(severedLimb);

            isLimbSevered = true;
        }

        if (hitbox)
            hitbox.Deactivate();

        foreach (GameObject t in objectsShownOnSever)
        {
            if (t == null)
                continue;

            t.SetActive(true);

            //Also unparent these limb bits if they are a child of the original limb and the original limb is severed and being immediately destroyed
            if (!isLimbSevered || !t.transform.IsChildOf(transform))
                continue;

            t.transform.SetParent(transform.parent);
        }

        foreach (GameObject t in objectsHiddenOnSever)
        {
            if (t)
                t.SetActive(false);
        }

        //Squash the original body part that was severed
        if (isLimbSevered)
            transform.localScale = Vector3.zero;

        enabled = false;

        //Mark as severed
        IsSevered = true;

        //Trigger severed event on the parent limb
        SeverEvent(this);
    }

    public void TakeDamage(HitData hitData)
    {
        //Return if we are severed or if the hit doesn't deal damage
        if (IsSevered || hitData.Damage < 1)
            return;

        //Flash red when hit
        if (HitColorData)
            hitFlash.Flash(HitColorData.HitFlashColorData);

        //Return if we don't have a health data
        if (healthData == null)
            return;

        healthData.TakeDamage(hitData.Damage);
        LerpBaseColor();

        if (healthData.HealthDepleted)
            Sever();
    }

    private void LerpBaseColor()
    {
        if (HitColorData)
            hitFlash.LerpBaseColor(HitColorData.DamageColorData, 1f - healthData.HealthRatio);
    }

    private void OnConfirmHit(Collision hitboxCollision, Hitbox hitboxParam, HitData hitData)
    {
        TakeDamage(hitData);
    }
}
