/*
 * Creates a red sphere primitive with its collider removed, at a world position, with an optional
 * parent and name.
 */
using UnityEngine;
using PrimitiveType = UnityEngine.PrimitiveType;

public static class SphereGenerator {
        public static GameObject Generate(Vector3 position, Transform parent = null, string name = "Sphere", float radius = 0.25f) {
            var sphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            sphere.name = name;
            sphere.transform.position = position;
            // Unity's sphere primitive is one unit across, so this scale sets the diameter: the
            // default 0.25 gives a sphere 0.25 units wide.
            sphere.transform.localScale = Vector3.one * radius;
            // SetParent keeps the world position by default, so the position set above survives
            // parenting.
            sphere.transform.SetParent(parent);

            sphere.GetComponent<MeshRenderer>().material.color = Color.red;
            Object.Destroy(sphere.GetComponent<Collider>());

            return sphere;
        }
        
    }
