/*
 * On Awake, deactivates its object unless MathFormulas.ZeroToOne is at most activationChance.
 */
using System;
using UnityEngine;

public class RandomActivate : MonoBehaviour
{
    [Range(0f, 1f)]
    [SerializeField] 
    float activationChance = 0.5f;

    void Awake()
    {
        if (MathFormulas.ZeroToOne > activationChance)
        {
            gameObject.SetActive(false);
        }
    }
}
