/*
 * Serializable bundle of one hand's weapon setup: transforms, hitbox, renderer, trail and hit
 * data. It can snapshot the weapon transform's local position, rotation and scale and restore them
 * later. It can also copy the hand reference's local pose onto another transform.
 */
using System;
using Ara;
using UnityEngine;

[Serializable]
public class WeaponContent
{
    public Transform HandReference;
    public Transform WeaponTransform;
    public HitDetection.Hitbox weaponHitbox;
    public MeshRenderer MeshRenderer;
    public AraTrail MeleeWeaponTrail;
    public float AttackCoefficient = 1f;
    public HitDetection.HitData HitData = HitDetection.HitData.Default;

    private Vector3 initialLocalPosition;
    private Quaternion initialLocalRotation;
    private Vector3 initialLocalScale;

    /// <summary>
    /// Must run before ApplyInitialTransformValues; otherwise that call writes the zeroed default
    /// values.
    /// </summary>
    public void CacheInitialTransformValues()
    {
        if (!WeaponTransform)
        {
            return;
        }
        initialLocalPosition = WeaponTransform.localPosition;
        initialLocalRotation = WeaponTransform.localRotation;
        initialLocalScale = WeaponTransform.localScale;
    }

    public void ApplyInitialTransformValues()
    {
        if (!WeaponTransform)
        {
            return;
        }
        WeaponTransform.localPosition = initialLocalPosition;
        WeaponTransform.localRotation = initialLocalRotation;
        WeaponTransform.localScale = initialLocalScale;
    }

    /// <summary>
    /// Unlike the cache methods, this has no null guard, so HandReference must be set.
    /// </summary>
    public void ApplyHandReferenceValues(Transform transform)
    {
        transform.SetLocalPositionAndRotation(HandReference.localPosition, HandReference.localRotation);
        transform.localScale = HandReference.localScale;
    }
}
