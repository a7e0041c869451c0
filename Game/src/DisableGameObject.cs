using TinyRoar.Framework;
using UnityEngine;

public class DisableGameObject : MonoBehaviour
{
   public void DisableThisGameObject()
   {
      // Only deactivates; the object stays in the scene and can be enabled again.
      gameObject.SetActive(false);
   }
}
