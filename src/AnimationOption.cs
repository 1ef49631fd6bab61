using UnityEngine;

// A subset of "weighted animation options" meant to create variety in randomized animation patterns
[System.Serializable]
public class AnimationOption : IWeightedOption<AnimationOption>
{
    [SerializeField]
    private AnimationClip clip;

    [SerializeField]
    private float speed;

    [SerializeField, Range(0f, 1f)]
    private float weight;

    public AnimationClip Clip => clip;
    public float Speed => speed;
    public float Weight => weight;
}
