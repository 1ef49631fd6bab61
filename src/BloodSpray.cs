/*
 * Pools blood effect instances. PlayEffect reuses the first inactive one, or else instantiates a
 * random prefab, places it, activates it and starts a coroutine that hides it after disableTime.
 * Disabling this component hides every instance, and destroying it destroys them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BloodSpray : MonoBehaviour
{
    [SerializeField]
    private GameObject[] randomBloodEffects;

    [SerializeField]
    private float disableTime = 1f;

    private readonly List<GameObject> bloodEffects = new();

    private void Awake()
    {
    }

    private void OnDisable()
    {
        StopAllCoroutines();
        foreach (GameObject effect in bloodEffects)
        {
            if (effect != null)
                effect.gameObject.SetActive(false);
        }
    }

    private void OnDestroy()
    {
        StopAllCoroutines();
        foreach (GameObject effect in bloodEffects)
        {
            if (effect != null)
                DestroyImmediate(effect.gameObject);
        }
    }

    public void PlayEffect(Vector3 pos, Transform parent = null)
    {
        // Drops instances destroyed elsewhere before looking for a free one.
        bloodEffects.RemoveAll(e => e == null);
        foreach (GameObject bloodEffect in bloodEffects)
        {
            if (bloodEffect.gameObject.activeInHierarchy)
                continue;

            StartPlay(bloodEffect, pos);
            return;
        }

        // New instances go under TempObjects.ActiveParent and get the parent argument; a reused
        // instance keeps whatever parent it already has.
        GameObject g = Instantiate(randomBloodEffects[Random.Range(0, randomBloodEffects.Length)], TempObjects.ActiveParent);
        bloodEffects.Add(g);
        StartPlay(g, pos, parent);
    }

    private void StartPlay(GameObject b, Vector3 pos, Transform parent = null)
    {
        b.transform.position = pos;

        if (parent != null)
            b.transform.SetParent(parent);

        b.gameObject.SetActive(true);

        // Each play starts its own timer; OnDisable and OnDestroy stop all of them.
        StartCoroutine(DisableEffect(b));
    }

    private IEnumerator DisableEffect(GameObject b)
    {
        yield return new WaitForSeconds(disableTime);
        b.SetActive(false);
    }
}
