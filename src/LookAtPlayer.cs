/*
 * Turns the object about its vertical axis toward the player's offset position, easing with Slerp
 * at lookSpeed, whenever a game session exists.
 */
using UnityEngine;

public class LookAtPlayer: MonoBehaviour
{
    public float lookSpeed = 5f;

    private void Update()
    {
        if (!GameSession.Exists) return;

        RotateToFace();
    }

    private void RotateToFace()
    {
        var rotation = Quaternion.LookRotation(PlayerLogic.Player.OffsetPos - transform.position);
        var euler = rotation.eulerAngles;
        euler.x = euler.z = 0;
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.Euler(euler), Time.deltaTime * lookSpeed);
    }
}
