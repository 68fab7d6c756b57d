/*
 * Moves the main camera between preset viewpoints. Each target in eCameraTarget is matched to an
 * entry in the cameraMarks array, which gives a position object and a look-at object.
 * SetCameraTarget copies those positions as goals. FixedUpdate then uses SmoothDamp to ease both
 * the camera position and a separate aim point toward the goals, and turns the camera to face the
 * aim point on each step. When both are within the arrival distance, the GameManager singleton is
 * told once per target change, and ShowFullCamera picks between zoomed-in and zoomed-out targets
 * from the game state.
 */
using UnityEngine;

public class CameraSystem : MonoBehaviour
{
  [System.Serializable]
  public struct CameraMark
  {
    public eCameraTarget target;
    public GameObject    cameraPos;
    public GameObject    cameraTarget;
  }

  /// <summary>
  /// This is compared against squared distances, so the real arrival radius is about 0.0316 units.
  /// </summary>
  const float cameraArrivedDist = 0.001f;

  public enum eCameraTarget
  {
    ECT_TABLE=0,
    ECT_FULL,
    ECT_OVEN,
    ECT_COOKIE,
    ECT_TRAY,
    ECT_OVEN_CLOSE,
    ECT_PRESENTATION_CLOSE,
    ECT_PRESENTATION_FULL,
    ECT_INTRO_HIGH_START,
    ECT_INTRO_LOGO,
    ECT_OVEN_FAR,
    ECT_FULL_CLOSE,
    ECT_TRAY_RESULT,
    ECT_CUT_MOMENT,
    ECT_NUM
  }

  public static CameraSystem sInst = null;
  public float cameraTime = 0.5f;
  public float cameraMaxSpeed = 1f;
  const float setMaxSpeed = 5f;

  public Camera mainCam;

  eCameraTarget _camTarget = eCameraTarget.ECT_TABLE;
  public eCameraTarget camTarget
  {
    get { return _camTarget; }
    private set { _camTarget = value; }
  }

  eCameraTarget oldCamTarget;

  /// <summary>
  /// This is the starting speed cap until the first SetMaxSpeed call; Start replaces it with
  /// cameraMaxSpeed.
  /// </summary>
  float currMaxSpeed = setMaxSpeed;
  float currMaxSpeedPos = setMaxSpeed;
  float currMaxSpeedTarget = setMaxSpeed;

  /// <summary>
  /// Counts seconds of fixed steps since the target last changed; lastCameraDuration keeps the
  /// previous total when a new target is chosen.
  /// </summary>
  public float currCameraDuration;
  public float lastCameraDuration;
  /// <summary>
  /// Keeps the arrival event to one firing per SetCameraTarget call that finds a mark.
  /// </summary>
  bool arrivalTriggered = false;

  void Awake()
  {
    Global.Assert( sInst == null, "Singleton fail. Instance already exists: "+sInst );
    sInst = this;
    // The mask is saved and zeroed so the camera renders nothing until EnableCamera restores it,
    // which happens whether enable is true or false.
    startupCullingMask = mainCam.cullingMask;
    mainCam.cullingMask = 0;
  }

  public void EnableCamera(bool enable)
  {
    mainCam.gameObject.SetActive(enable);
    mainCam.cullingMask = startupCullingMask;
  }

  void Start ()
  {
    // Snaps straight to the full view at start-up and sets the speed caps from cameraMaxSpeed.
    SetCameraTarget(eCameraTarget.ECT_FULL, true, cameraMaxSpeed);
  }

  public CameraMark[] cameraMarks;

  /// <summary>
  /// The smoothed aim point lags behind targetCameraTarget, just as the camera position lags behind
  /// targetCameraPos.
  /// </summary>
  Vector3 cameraTargetPos;
  Vector3 targetCameraPos;
  Vector3 targetCameraTarget;

  float posScale;
  float targetScale;

  /// <summary>
  /// Velocity state for SmoothDamp, carried between steps and zeroed on instant moves.
  /// </summary>
  Vector3 targetCameraPosVel;
  Vector3 targetCameraTargetVel;

  bool moving = false;

  void FixedUpdate ()
  {
    currCameraDuration += Time.fixedDeltaTime;

    // For the three table-level views the smoothing time is divided by 3 and the cap is multiplied
    // by 3, so cameraTime 0.5 and a cap of 1 give 0.167 s and 3 units per second.
    float scale = 1f;
    switch( camTarget )
    {
      case eCameraTarget.ECT_TABLE: 
      case eCameraTarget.ECT_FULL:
      case eCameraTarget.ECT_COOKIE:
        // whole table level - zoom out
        scale = 3;
      break;
    }
    mainCam.transform.position = Vector3.SmoothDamp( mainCam.transform.position, targetCameraPos, ref targetCameraPosVel, cameraTime / scale, currMaxSpeedPos * scale, Time.fixedDeltaTime );
    cameraTargetPos = Vector3.SmoothDamp( cameraTargetPos, targetCameraTarget, ref targetCameraTargetVel, cameraTime / scale, currMaxSpeedTarget * scale, Time.fixedDeltaTime );
    
    if( !arrivalTriggered )
    {
      // Arrival needs both the position and the aim point in range; checking only one could fire
      // while the camera is still turning.
      if( Vector3.SqrMagnitude(mainCam.transform.position - targetCameraPos ) < cameraArrivedDist )
      {
        if( Vector3.SqrMagnitude(cameraTargetPos - targetCameraTarget) < cameraArrivedDist )
        {
          GameManager.sInst.Event_CameraArrivalTrigger();
          arrivalTriggered = true;
        }
      }
    }
  

    // Rotation is rebuilt on each step from the smoothed aim point rather than damped on its own.
    mainCam.transform.rotation= Quaternion.LookRotation(cameraTargetPos - mainCam.transform.position );

  
    if( oldCamTarget != camTarget ) 
    {
      SetCameraTarget(camTarget);
    }
  }

  public void SetCameraTarget( eCameraTarget newCT )
  {
    Global.DebugLog("T:"+Time.time + "  Setting camera: "+newCT);
    SetCameraTarget( newCT, false, cameraMaxSpeed);
  }

   public void SetCameraTarget( eCameraTarget newCT, float forcedMaxSpeed )
  {
    Global.DebugLog("T:"+Time.time + "  Setting camera: "+newCT);
    SetCameraTarget( newCT, false, forcedMaxSpeed);
  }

  public void SetCameraTarget( eCameraTarget newCT, bool instant )
  {
    Global.DebugLog("T:"+Time.time + "  Setting camera: "+newCT);
    SetCameraTarget( newCT, instant, cameraMaxSpeed);
  }

  public void TogglePresentationCamera()
  {
    if ( camTarget == eCameraTarget.ECT_PRESENTATION_CLOSE )
        SetCameraTarget( eCameraTarget.ECT_PRESENTATION_FULL );
      else
        SetCameraTarget( eCameraTarget.ECT_PRESENTATION_CLOSE );
  }

  public void SetCameraTarget( eCameraTarget newCT, bool instant, float forcedMaxSpeed )
  {
    // Durations reset only on a real change, and before the mark lookup, so they reset even when
    // no mark matches.
    if( camTarget != newCT )
    {
      lastCameraDuration = currCameraDuration;
      currCameraDuration = 0;
    }
    foreach( CameraMark cm in cameraMarks )
    {
      // The first matching mark wins.
      if ( cm.target == newCT )
      {
        targetCameraPos = cm.cameraPos.transform.position;
        targetCameraTarget = cm.cameraTarget.transform.position;
        camTarget = newCT;
        oldCamTarget = camTarget;
        arrivalTriggered = false;

        if( instant )
        {
          Global.DebugLog("Setting camera instant: "+newCT);
    
          mainCam.transform.position = targetCameraPos;
          cameraTargetPos = targetCameraTarget;
          mainCam.transform.rotation= Quaternion.LookRotation(cameraTargetPos - mainCam.transform.position );
          
          // Velocities are cleared so the next FixedUpdate does not carry momentum from the old
          // move past the snapped position.
          targetCameraPosVel = Vector3.zero;
          targetCameraTargetVel = Vector3.zero;
    
        }

        // A value of 0 or more sets the cap and -2 restores cameraMaxSpeed; any other negative,
        // such as the -1 from ShowFullCamera, keeps the current caps.
        if( forcedMaxSpeed >= 0  )
          SetMaxSpeed( forcedMaxSpeed );
        else if( forcedMaxSpeed == -2 )
          SetMaxSpeed( cameraMaxSpeed );

        return;
      }
    }
    // Reached only when no mark matches, and all target state stays as it was.
    Global.DebugLogError("No camera found: " + newCT);
  }

  /// <summary>
  /// Gives the leg with the longer remaining distance the full cap and scales the other by the
  /// distance ratio so both arrive together: camera 4 away, aim 2 away and maxSpeed 5 give caps of
  /// 5 and 2.5. If either leg is under the squared distance 0.002, both get the full cap, which
  /// avoids dividing by a near-zero length.
  /// </summary>
  void SetMaxSpeed(float maxSpeed)
  {
    Vector3 dif1 = mainCam.transform.position - targetCameraPos;
    Vector3 dif2 = cameraTargetPos - targetCameraTarget;
    currMaxSpeed = maxSpeed;
    if ( dif1.sqrMagnitude < 0.001f*2 || dif2.sqrMagnitude < 0.001f*2 )
    {
      currMaxSpeedPos = maxSpeed;
      currMaxSpeedTarget = maxSpeed;
    }
    else if ( dif1.sqrMagnitude > dif2.sqrMagnitude )
    {
      currMaxSpeedPos = maxSpeed;
      currMaxSpeedTarget = maxSpeed * (dif2.magnitude / dif1.magnitude);
    }
    else
    {
      currMaxSpeedTarget = maxSpeed;
      currMaxSpeedPos = maxSpeed * (dif1.magnitude / dif2.magnitude);
    }
  }

  public void ShowFullCamera(bool showFull)
  {
    Global.DebugLog("ShowFullCamera: "+showFull);
    ShowFullCamera(showFull,true);
  }

  public void ShowFullCamera(bool showFull, bool updateButtons)
  {
    ShowFullCamera( showFull, updateButtons, -1 );
  }

  public void ShowFullCamera(bool showFull, bool updateButtons, float  forcedMaxSpeed )
  {
    // After baking, the zoomed-in view is the cookie view; presentation state replaces both with
    // its own close and full pair.
    eCameraTarget zoomedInCamera = (GameManager.sInst.postBaking ? eCameraTarget.ECT_COOKIE : eCameraTarget.ECT_TABLE);
    eCameraTarget    zoomedOutCamera = eCameraTarget.ECT_FULL;
    bool showHUD = true;
    if ( GameManager.sInst.state == GameManager.eGameState.EGS_PRESENTATION )
    {
      zoomedInCamera  = eCameraTarget.ECT_PRESENTATION_CLOSE;
      zoomedOutCamera = eCameraTarget.ECT_PRESENTATION_FULL;
      showHUD = false;
    }
    if( GameManager.sInst.IsBingMoment() )
    {
     showHUD = false;
      
    }
    
    eCameraTarget newT = (showFull ? zoomedOutCamera : zoomedInCamera );
    SetCameraTarget( newT, forcedMaxSpeed );
    // Zooming out hides the HUD buttons. Zooming in shows them only when updateButtons is set and
    // the game is neither in presentation nor in the bing moment.
    if( showFull )
    {
      if( updateButtons )
      {
        GameManager.sInst.ShowHUDButtons(false);
      }

    }
    else
    {
      if( updateButtons && showHUD)
      {
        GameManager.sInst.ShowHUDButtons(true);
      }
    }
  }

  public bool IsCameraMoving()
  {
    float dist1 = Vector3.SqrMagnitude(mainCam.transform.position - targetCameraPos );
    float dist2 = Vector3.SqrMagnitude(cameraTargetPos - targetCameraTarget);
    // Uses the same threshold as the arrival check but is computed fresh on each call, apart from
    // arrivalTriggered.
    return dist1 > cameraArrivedDist || dist2 > cameraArrivedDist;
  }

  public void OnGUI ()
  {
    // These debug buttons appear only when DebugMenu.MenuSetup(4) returns true.
    if( !DebugMenu.MenuSetup(4) ) return;
    Global.OnGUIScale();
  
    // Steps to the next enum value and snaps to it; the modulo by ECT_NUM wraps ECT_CUT_MOMENT
    // back to ECT_TABLE.
    if (GUILayout.Button ("\nNEXT CAM\n"))
       SetCameraTarget ((eCameraTarget)(((int)camTarget+1)%(int)(eCameraTarget.ECT_NUM)), true);
    if (GUILayout.Button ("\nEating\n"))
       SetCameraTarget (eCameraTarget.ECT_PRESENTATION_FULL, true);

    Global.OnGUIScaleEnd();
  }

  /// <summary>
  /// Captured in Awake before the mask is zeroed.
  /// </summary>
  int startupCullingMask;
}
