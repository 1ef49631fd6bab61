// Stand-in for Easy Decal: the decal component; ProjectAt places a copy of the decal prefab at the hit point, facing along the normal, under the receiver.
using UnityEngine;

namespace ch.sycoforge.Decal
{
    public class EasyDecal : MonoBehaviour
    {
        /// <summary>Stand-in only: the object the decal was projected on.</summary>
        public GameObject Receiver { get; private set; }

        public static EasyDecal ProjectAt(GameObject decalPrefab, GameObject receiver, Vector3 position, Vector3 normal)
        {
            if (decalPrefab == null)
            {
                return null;
            }

            GameObject instance = Object.Instantiate(decalPrefab, position, Quaternion.FromToRotation(Vector3.up, normal));
            if (receiver != null)
            {
                instance.transform.SetParent(receiver.transform, true);
            }

            EasyDecal decal = instance.GetComponent<EasyDecal>();
            if (decal == null)
            {
                decal = instance.AddComponent<EasyDecal>();
            }
            decal.Receiver = receiver;
            return decal;
        }
    }
}
