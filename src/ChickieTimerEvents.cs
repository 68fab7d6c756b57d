/*
 * Forwards timer callbacks to the GameManager singleton; the finish callback also marks the
 * cookies burnt, but only while bakingFinishTime is still 0.
 */
using UnityEngine;

public class ChickieTimerEvents : MonoBehaviour {

  public void ChickieTimerFinished()
  {
    if (GameManager.sInst.bakingFinishTime == 0) {
      GameManager.sInst.cookiesBurnt = true;
      GameManager.sInst.Event_ChickieTimerFinished ();
    }
  }

  public void ChickieTimerStart()
  {
    GameManager.sInst.Event_ChickieTimerStart();
  }

  public void ChickieTimerMinFinishTime()
  {
    GameManager.sInst.Event_ChickieTimerMinTime();
  }

  public void ChickieTimerNearBurnt()
  {
    GameManager.sInst.Event_ChickieTimerNearBurnt();
  }
}
