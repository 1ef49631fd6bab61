/*
 * A Spawnable whose weight is scaled by a curve evaluated at the path depth passed to
 * SetPathDepth. The default curve returns 1, so the weight is unchanged unless the curve is
 * edited.
 */
using System;
using UnityEngine;

[Serializable]
public class DepthSpawnable : Spawnable
{
    [SerializeField] private AnimationCurve depth = AnimationCurve.Constant(0, 1.0f, 1.0f);

    public override float Weight => base.Weight * depth.Evaluate(pathDepth);

    private float pathDepth = 1;
    
    public void SetPathDepth(float newPathDepth)
    {
        pathDepth = newPathDepth;
    }
}
