using PlayerLogic;
using UnityEngine;

/// 
/// Made this so that post processing meshes face the player.
/// 
public class FacePlayer : MonoBehaviour
{
    /// <summary>
    /// Facing is applied once per enable, and only yaw changes. The original pitch and roll are
    /// kept.
    /// </summary>
    private void OnEnable()
    {
        float eulerX = transform.eulerAngles.x;
        float eulerZ = transform.eulerAngles.z;
        
        Transform playerTransform = Player.Transform;
        transform.LookAt(playerTransform);
        transform.eulerAngles = new Vector3(eulerX, transform.eulerAngles.y, eulerZ);
    }
}
