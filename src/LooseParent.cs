/*
 * Tracks detached LooseChild objects. Adding a child unparents it, and enabling or disabling the
 * parent makes each child recompute its active state. Destroying the parent destroys every child
 * that is still alive.
 */
using System.Collections.Generic;
using UnityEngine;

// ReSharper disable once CheckNamespace
public class LooseParent : MonoBehaviour
{
    private readonly HashSet<LooseChild> myLooseChildren = new();
    public bool ActiveSelf { get; private set; }

    private void OnEnable()
    {
        ActiveSelf = true;
        UpdateChildren();
    }

    private void OnDisable()
    {
        ActiveSelf = false;
        UpdateChildren();
    }
    
    private void OnDestroy()
    {
        DestroyChildren();
    }

    public void AddChild(LooseChild looseChild)
    {
        myLooseChildren.Add(looseChild);
        // SetParent(null) moves the child to the scene root, so parent transforms no longer move
        // it.
        looseChild.transform.SetParent(null);
    }

    public void RemoveChild(LooseChild looseChild)
    {
        myLooseChildren.Remove(looseChild);
    }

    public void DestroyChildren()
    {
        foreach (var myLooseChild in myLooseChildren)
        {
            if (myLooseChild) Destroy(myLooseChild.gameObject);
        }
        
        myLooseChildren.Clear();
    }

    private void UpdateChildren()
    {
        foreach (var myLooseChild in myLooseChildren)
        {
            if (myLooseChild) myLooseChild.UpdateState();
        }
    }
}
