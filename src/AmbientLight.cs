/*
 * Decides once on Awake whether this light is shown. With roughly even odds it stays off.
 * Otherwise it takes a random color from randomColors, which then needs at least one entry, a
 * range of 5 to 8 and an intensity of 0.25 to 0.35.
 */
using UnityEngine;

public class AmbientLight : MonoBehaviour
{
    [SerializeField]
    private Color[] randomColors;

    // Only show some lights
    private Light ambientLight;
    private const float EnableProbability = 0.5f;

    private void Awake()
    {
        ambientLight = GetComponent<Light>();

        // Turn off by default, and maybe turn on later
        ambientLight.enabled = false;
        if (Random.Range(0f, 1f) > EnableProbability)
        {
            ambientLight.enabled = false;
            return;
        }

        ambientLight.color = randomColors[Random.Range(0, randomColors.Length)];
        ambientLight.range = Random.Range(5f, 8f);
        ambientLight.intensity = Random.Range(0.25f, 0.35f);
        ambientLight.enabled = true;
    }
}
