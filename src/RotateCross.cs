/*
 * Gives an object a one-time random tilt, an optional upside-down flip, an optional spin about
 * world up and an optional scale-up, all when it wakes.
 */
using UnityEngine;

public class RotateCross : MonoBehaviour
{
    [SerializeField] private float rightTilt = 10f;
    [SerializeField] private float fwdTilt = 10f;

    [SerializeField] private float scaleModifier = 1.25f;
    [SerializeField] private bool scaleToo;
    [SerializeField] private bool rotateY;
    [SerializeField] private bool randomFlip;

    private void Awake()
    {
        // Each tilt is drawn uniformly within plus or minus its serialized limit, first about the
        // object's right axis, then its forward axis.
        transform.Rotate(transform.right, Random.Range(-rightTilt, rightTilt));
        transform.Rotate(transform.forward, Random.Range(-fwdTilt, fwdTilt));

        // The integer Random.Range excludes its upper bound, so this is a one-in-two chance of the
        // flip.
        if (randomFlip && Random.Range(0, 2) == 0)
        {
            transform.rotation *= Quaternion.AngleAxis(180f, transform.right);
        }

        if (rotateY)
        {
            transform.Rotate(Vector3.up, Random.Range(0, 360));
        }

        if (!scaleToo) return;

        // Multiplies the scale by a factor between 1 and scaleModifier. With the default of 1.25,
        // a unit cube ends between 1 and 1.25.
        transform.localScale *= Random.Range(1f, scaleModifier);
    }
}
