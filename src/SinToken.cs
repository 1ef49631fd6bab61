/*
 * Collectible sin token. On waking it joins the player's room culling and plays its drop sound.
 * Collect works once: it hides the token, shows the collect effect, adds one to the session's
 * SinTokens, updates the currency UI and destroys the object two seconds later.
 */
using UnityEngine;
using PlayerLogic;
using UI;

public class SinToken : MonoBehaviour
{
    public Collider TriggerCollider;
    public GameObject[] ObjectsToDisable;
    public GameObject CollectEffect;
    public FloatLoop FloatLoop;
    public SfxGroup DropSfx;

    private bool collected;

    void Awake()
    {
        Player.AddToRoomCulling(gameObject);
        DropSfx.Play(transform.position);
    }

    public void Collect()
    {
        // Guards against counting the same token twice if Collect is called again before
        // destruction.
        if (collected) return;

        TriggerCollider.enabled = false;
        FloatLoop.enabled = false;
        foreach (var go in ObjectsToDisable)
        {
            go.SetActive(false);
        }

        CollectEffect.gameObject.SetActive(true);

        SessionProgressData progressData = Global.SessionProgressData;

        // Increments the shared session data directly, so the count is included in that session
        // record.
        progressData.SinTokens++;
        UI.CurrencyUI.SetSinTokenValue(progressData.SinTokens);

        collected = true;
        Destroy(gameObject, 2f);
    }
}
