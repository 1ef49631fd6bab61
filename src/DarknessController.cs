/*
 * Keeps scene fog on while enabled, except while the graveyard is active, and turns fog off when
 * disabled.
 */
using UnityEngine;

public class DarknessController : MonoBehaviour
{
    private void OnDisable()
    {
        RenderSettings.fog = false;
    }

    /// <summary>
    /// Writes the fog setting only when it differs from the wanted state.
    /// </summary>
    private void Update()
    {
        if (GraveyardController.Active)
        {
            if (RenderSettings.fog)
            {
                RenderSettings.fog = false;
            }
        }
        else if (!RenderSettings.fog)
        {
            RenderSettings.fog = true;
        }
    }
}
