using UnityEngine;

// ReSharper disable once CheckNamespace
public class LightFlicker: MonoBehaviour
{
}
