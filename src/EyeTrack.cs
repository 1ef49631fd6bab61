using PlayerLogic;
using UnityEngine;

/// 
/// Made the eyes of the demon look at the player smoothly
/// 
public class EyeTrack : MonoBehaviour
{
    private const float LookSpeed = 10f;

    private void Update()
    {
        if (!GameSession.Exists)
        {
            return;
        }

        Vector3 delta = Player.PlayerCam.transform.position - transform.position;
        float t = Time.deltaTime * LookSpeed;
        // Slerp uses a delta-time-scaled factor, so the eyes ease toward the camera quickly and
        // the rate stays similar across frame rates.
        transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.LookRotation(delta), t);
    }
}
