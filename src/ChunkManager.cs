/*
 * Fades a pooled object out; when the fade ends it makes the object visible again, returns it to
 * the pool, decrements totalNumShook and clears the callback.
 */
using UnityEngine;

public class ChunkManager : MonoBehaviour {

  public void SetFadeout( )
  {
      GetComponent<ObjectFader>().d_onFadeOut = OnFadedOut;
      GetComponent<ObjectFader>().Fade(false,true);
  }
  public void OnFadedOut()
  {
    GetComponent<ObjectFader>().ForceVisible(true);
    GetComponent<PoolObject>().Return();
    GameManager.sInst.activeDough.totalNumShook--;

    GetComponent<ObjectFader>().d_onFadeOut = null;
  }

  void OnDestroy()
  {
    GetComponent<ObjectFader>().d_onFadeOut = null;
  }
}
