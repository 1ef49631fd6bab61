/*
 * Spins the object continuously about one chosen axis at a fixed angular speed. It pauses while
 * the player's TimeStop special ability is active, and fires a UnityEvent each time the
 * accumulated angle completes a full turn.
 */
using UnityEngine;
using PlayerLogic;
using UnityEngine.Events;

public class RotationBehaviour : MonoBehaviour
{
    private enum RotationAxis
    {
        X,
        Y,
        Z
    }

    [SerializeField] private RotationAxis axis = RotationAxis.Y;
    [SerializeField] private float speed = 100f;
    [SerializeField] private Space space = Space.World;
    [SerializeField] private UnityEvent fullRotationEvent;

    /// <summary>
    /// Absolute degrees turned since the last event; reduced by 360 each time the event fires.
    /// </summary>
    private float totalRotation = 0f;

    // Update is called once per frame
    void Update()
    {
        if (Player.SpecialAbility.IsActive<SpecialAbilities.TimeStop>())
        {
            return;
        }

        Vector3 rotationAxis = new Vector3(axis == RotationAxis.X ? 1 : 0,
                                    axis == RotationAxis.Y ? 1 : 0,
                                    axis == RotationAxis.Z ? 1 : 0);

        float rotationAmount = speed * Time.deltaTime;

        transform.Rotate(rotationAxis, rotationAmount, space);

        // Abs lets a negative speed still count toward full turns. Subtracting 360 instead of
        // zeroing keeps the overshoot: a frame ending at 362 restarts the count at 2. Only one
        // event fires per frame, even if a frame covers more than a turn.
        totalRotation += Mathf.Abs(rotationAmount);
        if (totalRotation >= 360f)
        {
            fullRotationEvent.Invoke();
            totalRotation -= 360f;

        }
        

    }
}
