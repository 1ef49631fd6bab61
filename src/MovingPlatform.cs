/*
 * Drives a kinematic platform back and forth between its starting local position and an end
 * marker. PhysicsMover asks this controller for the goal pose on each step. Both endpoints are
 * read as local points and turned into world positions through this object's transform.
 */
using KinematicCharacterController;
using UnityEngine;
using PlayerLogic;
using Utility.Attribute;

public class MovingPlatform : MonoBehaviour, IMoverController
{
    [GetComponent(SearchMode.Children)]
    [SerializeField] private PhysicsMover physicsMover;
    public Rigidbody MovingRigidBody;
    public Transform EndPositionTransform;
    public float TravelTime = 5.0f;
    private float currentTime;
    private Vector3 startLocalPos;
    private bool returnToStart;

    private void Awake()
    {
        startLocalPos = MovingRigidBody.transform.localPosition;
        EndPositionTransform.gameObject.SetActive(false);
        physicsMover.MoverController = this;
    }

    public void UpdateMovement(out Vector3 goalPosition, out Quaternion goalRotation, float deltaTime)
    {
        currentTime += deltaTime;
        // With TravelTime 5 and currentTime 2.5, lerp is 0.5, which puts the platform halfway
        // along its current leg.
        var lerp = currentTime / TravelTime;

        var localStart = transform.TransformPoint(returnToStart ? EndPositionTransform.localPosition : startLocalPos);
        var localEnd = transform.TransformPoint(returnToStart ? startLocalPos : EndPositionTransform.localPosition);
        goalPosition = Vector3.Lerp(localStart, localEnd, lerp);
        // The goal rotation is always identity, so the platform never rotates.
        goalRotation = Quaternion.identity;

        // Once the leg's time is used up, the platform snaps exactly onto the end point, reverses
        // direction and restarts the timer.
        if (!(currentTime > TravelTime)) return;
        goalPosition = localEnd;
        returnToStart = !returnToStart;
        currentTime = 0.0f;
    }
}
