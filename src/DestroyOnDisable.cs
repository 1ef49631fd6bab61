/*
 * Destroys its own GameObject whenever this component gets disabled.
 */
using UnityEngine;

public class DestroyOnDisable : MonoBehaviour
{

    void OnDisable()
    {
        if (this != null && this.gameObject != null)
        {
            Destroy(this.gameObject);
        }
    }
}
