/*
 * Moves its transform in a straight line to a target over a set duration, in local or world space,
 * then calls an optional callback. Move captures the start position in the chosen space and
 * enables the component. Update interpolates on scaled time and disables itself when done.
 */
using System;
using UnityEngine;

[StartDisabled]
public class TransformMover : MonoBehaviour
{
    private Vector3 startPos;
    private float moveTime;
    
    private float MoveDuration { get; set; }
    private Vector3 TargetPos { get; set; }
    private Space MySpace { get; set; }
    private Action MovementCompleteCallback { get; set; }
    
    
    private void Update()
    {
        float lerpValue = moveTime / MoveDuration;

        SetPosition(Vector3.Lerp(startPos, TargetPos, lerpValue));
        
        // Time advances after the position is set, so the first frame stays at the start. With a
        // 2-second duration, the transform is halfway after 1 second.
        moveTime += Time.deltaTime;

        if (lerpValue >= 1f)
        {
            enabled = false;
            
            // Snapping to the target removes any overshoot before the callback runs.
            SetPosition(TargetPos);
            MovementCompleteCallback?.Invoke();
        }
    }

    private void SetPosition(Vector3 pos)
    {
        if (MySpace == Space.Self)
        {
            transform.localPosition = pos;
            return;
        }

        transform.position = pos;
    }

    public void Move(Vector3 targetPos, float moveDuration, Space space, Action movementCompleteCallback = null)
    {
        MySpace = space;
        startPos = space == Space.Self ? transform.localPosition : transform.position;
        
        TargetPos = targetPos;
        MoveDuration = moveDuration;
        MovementCompleteCallback = movementCompleteCallback;
        moveTime = 0f;

        enabled = true;
    }
}
