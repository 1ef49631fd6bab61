/*
 * Asset holding a read-only list of blood effect prefabs.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Game Data/Blood Data")]
public class BloodData : ScriptableObject
{
    [SerializeField]
    private GameObject[] bloodEffects;

    public GameObject[] BloodEffects => bloodEffects;
}
