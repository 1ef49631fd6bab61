/*
 * Lets code without its own MonoBehaviour start and stop coroutines on a singleton host. Without
 * an instance, Start returns null and Stop does nothing.
 */
using System.Collections;
using UnityEngine;

public class CoroutineRunner : ProtectedSingletonBehavior<CoroutineRunner>
{
    public static Coroutine Start(IEnumerator routine)
    {
        return Instance ? Instance.StartCoroutine(routine) : null;
    }

    public static void Stop(Coroutine coroutine)
    {
        if (Instance)
        {
            Instance.StopCoroutine(coroutine);
        }
    }
}
