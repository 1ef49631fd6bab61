/*
 * Every frame, sets two lists of objects from UnlockData's unlocked state: the activate list
 * follows that state and the deactivate list takes the opposite. In multi-state mode only the
 * unlocked case is applied, and a locked state leaves the objects as they are.
 */
using UnityEngine;

public class ProgressUnlockedActivator : MonoBehaviour
{
   public GameObject[] ActivateGameObjects;
   public GameObject[] DeactivateGameObjects;
   public UnlockData UnlockData;
   public bool MultiStateActivator = false;

   // Start is called before the first frame update
   void Start()
   {
      // Runs once before the first frame so the objects are correct from the start; Update then
      // re-applies the state every frame.
      Unlock();
   }

   // Update is called once per frame
   void Update()
   {
      Unlock();
   }

   void Unlock()
   {
      var AreEnabled = UnlockData.IsUnlocked();

      // With MultiStateActivator set, a locked state changes nothing, so objects keep whatever
      // state other code gave them. The return skips the two-way toggling below.
      if (MultiStateActivator)
      {
         if (AreEnabled)
         {
            foreach (var item in ActivateGameObjects)
            {
               item.gameObject.SetActive(AreEnabled);
            }

            foreach (var item in DeactivateGameObjects)
            {
               item.gameObject.SetActive(!AreEnabled);
            }
         }
         return;
      }

      foreach(var item in ActivateGameObjects)
      {
         item.gameObject.SetActive(AreEnabled);
      }

      foreach (var item in DeactivateGameObjects)
      {
         item.gameObject.SetActive(!AreEnabled);
      }
   }
}
