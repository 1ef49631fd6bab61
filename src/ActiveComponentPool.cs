using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pool that reuses inactive components. A pooled object counts as free while its GameObject is
/// inactive.
/// </summary>
public class ActiveComponentPool<T> where T : Component
{
    private List<T> components = new List<T>();

    public List<T> ActiveComponents { get; } = new List<T>();

    private T prefab;
    private Transform parent;

    /// <summary>
    /// These values are overwritten by each new instance, so all instances share the last
    /// instantiated transform values.
    /// </summary>
    private Vector3 initialLocalPosition;
    private Quaternion initialLocalRotation;

    public ActiveComponentPool(T prefab, Transform parent, int startSize = 0)
    {
        this.prefab = prefab;
        this.parent = parent;

        // Instantiate start size of components
        for (int i = 0; i < startSize; i++)
        {
            InstantiateComponent().gameObject.SetActive(false);
        }
    }

    // Get a free component. If no components are free, one will be instantiated.
    public T Get()
    {
        var count = components.Count;
        // Walks the list backwards so destroyed entries can be removed inside the loop without
        // skipping items.
        for (int i = count - 1; i >= 0; i--)
        {
            var component = components[i];
            if (component == null)
            {
                components.RemoveAt(i);
                continue;
            }

            if (!component.gameObject.activeSelf)
            {
                component.gameObject.SetActive(true);
                AddActiveComponent(component);
                return component;
            }
        }

        // If no component is free, the pool grows by one, so it never returns null.
        var newComponent = InstantiateComponent();
        newComponent.gameObject.SetActive(true);
        AddActiveComponent(newComponent);
        return newComponent;
    }

    // Add component to the list of active components
    private void AddActiveComponent(T component)
    {
        // Make sure the same value isn't added twice
        var valueFound = false;
        // Destroyed entries are pruned here as well, so ActiveComponents holds no dead references
        // after an add.
        var count = ActiveComponents.Count;
        for (int i = count - 1; i >= 0; i--)
        {
            var activeComponent = ActiveComponents[i];
            if (activeComponent == null)
            {
                ActiveComponents.RemoveAt(i);
                continue;
            }

            if (activeComponent == component)
            {
                valueFound = true;
            }
        }

        if (!valueFound)
        {
            ActiveComponents.Add(component);
        }
    }

    // Turn off object and return it to the pool
    public void Return(T returnComponent)
    {
        // The component is reparented under the pool parent in case a caller moved it under
        // another transform while it was in use.
        returnComponent.gameObject.SetActive(false);
        Transform transform = returnComponent.transform;
        transform.SetParent(parent);
        transform.localPosition = initialLocalPosition;
        transform.localRotation = initialLocalRotation;

        ActiveComponents.Remove(returnComponent);
    }

    // Return all active components in the pool
    public void ReturnAll()
    {
        // Goes backwards because Return removes the item from ActiveComponents.
        for (var i = ActiveComponents.Count - 1; i >= 0; i--) 
        {
            var component = ActiveComponents[i];
            Return(component);
        }
    }

    // Create a new component, and save the starting transform values to be cleared out later when the component is returned to the pool
    private T InstantiateComponent()
    {
        T newComponent = GameObject.Instantiate(prefab, parent);
        Transform newForceFieldTransform = newComponent.transform;
        initialLocalPosition = newForceFieldTransform.localPosition;
        initialLocalRotation = newForceFieldTransform.localRotation;

        components.Add(newComponent);
        return newComponent;
    }
}
