/*
 * Turns one finger's touch into dough shaping, cutting, icing and decoration actions each time
 * ProcessFinger is called with a touch phase. TouchTest raycasts the screen point first, setting
 * the touched object, world hit point and a dough-grid coordinate, or firing a scene action that
 * ends the call early; the HUD may then claim the touch. A two-state machine follows: Began leads
 * to StartTouching, whose switch to ES_MOVING runs UpdateMove(true) at once, Moved and Stationary
 * run UpdateMove(false), and Ended runs StopTouching to apply release actions and return to
 * ES_OFF. UpdateMove measures movement from lastProcessedDoughTouchPoint and lastTouchPoint, which
 * advance only when a tool applies.
 */
using UnityEngine;

public class FingerDragHandler
{
    public enum eState
    {
        ES_OFF,
        ES_MOVING,
    };

    private DoughModifier dm;
    private FingerDrag fd;

    public eState state = eState.ES_OFF;
    public float stateTime = 0;
    public int stateStartFrame = 0;

    private bool touching = false;
    private bool doughTouch = false;
    private Vector2 doughTouchPoint = new Vector2();
    private Vector3 touchPoint = new Vector3();
    private Vector3 touchOffset = new Vector3();
    private Vector3 touchNormal;
    bool dragableTouch = true;
    private GameObject touchedObject;

    public Vector2 lastProcessedDoughTouchPoint = new Vector2();
    private Vector3 lastTouchPoint = new Vector3();

    float emptyFingerScale = 0;
    bool touchWasHUD = false;

    private float downPressTime = 0;

    public FingerDragHandler(DoughModifier newDM, FingerDrag newFD)
    {
        dm = newDM;
        fd = newFD;
    }

    public void SetDoughModifier(DoughModifier newDM)
    {
        dm = newDM;
    }

    public void ProcessFinger(TouchPhase tPhase, Vector2 tPos, Vector2 tDelta, int fingerIndex)
    {
        // Written on every call, whatever the phase or whether the touch is later rejected.
        FingerDrag.lastPressTime = Time.time;

        // A new touch starts draggable again; the HUD test below may clear it.
        if (tPhase == TouchPhase.Began)
        {
            dragableTouch = true;
        }

        bool wholeActionHandled = false;

        // Runs before the HUD test so that the dough coordinate handed to ToolHUDManager is this
        // call's.
        touching = TouchTest(tPos, tPhase == TouchPhase.Began, ref wholeActionHandled);

        if (wholeActionHandled)
        {
            return; // Touching a button, means we do nothing else
        }

        // Only finger 0 is checked against the HUD. A HUD hit that still allows dragging is
        // treated as a dough touch.
        if (fingerIndex == 0 && ToolHUDManager.sInst.TouchTest(tPos, doughTouchPoint, tPhase == TouchPhase.Began, ref dragableTouch))
        {
            //On the HUD
            touching = false;
            touchWasHUD = true;
            if (dragableTouch)
            {
                touching = true;
                touchWasHUD = false;
            }
        }

        // An active presentation blocks every dough action, but the flag reset at the end of this
        // method still runs.
        if (GameManager.sInst.IsPresentationActive())
        {
            touching = false;
        }

        // touchWasHUD is kept across the phases of one touch, so a touch that began on the HUD
        // stays ignored until it ends.
        if (touching && !touchWasHUD)
        {
            switch (tPhase)
            {
                case TouchPhase.Began:
                    if (StartTouching(doughTouchPoint))
                    {
                        fd.AddAveragePos(doughTouchPoint);
                    }
                    break;

                case TouchPhase.Moved:
                case TouchPhase.Stationary:
                    // Moves are dropped while the HUD is in a quick transition or the HUD marked
                    // the touch as not draggable.
                    if (ToolHUDManager.sInst.IsTransitioningQuickly() == false && dragableTouch == true)
                    {
                        UpdateMove(false);
                        fd.AddAveragePos(doughTouchPoint);
                    }
                    break;

                case TouchPhase.Ended:
                    StopTouching();
                    break;

                // Canceled does not call StopTouching, so no release action runs and the state is
                // left as it was.
                default:
                case TouchPhase.Canceled:
                    break;
            }
        }

        // Per-touch flags are cleared here even when the touch was ignored, so the next Began
        // starts fresh.
        if (tPhase == TouchPhase.Ended || tPhase == TouchPhase.Canceled)
        {
            doughTouch = false;
            touchWasHUD = false;
        }
    }

    private void Update()
    {
        stateTime += Time.deltaTime;
    }

    /// <summary>
    /// Returns true only when the game is in the main menu, dough or decorating state and the touch
    /// is active, after switching to ES_MOVING.
    /// </summary>
    public bool StartTouching(Vector2 touchPos)
    {
        switch (GameManager.sInst.state)
        {
            case GameManager.eGameState.EGS_MAIN_MENU:
            case GameManager.eGameState.EGS_DOUGH:
            case GameManager.eGameState.EGS_DECORATING:
                break;

            default:
                return false;
        }

        if (ToolManager.sInst.currentTool == GameManager.eFingerTool.EFA_COOKIE_CUTTER)
        {
            // Uses the field doughTouchPoint that TouchTest set this call, together with the
            // object the ray hit.
            ToolManager.sInst.InitCookieCutterTouch(doughTouchPoint, touchedObject);
        }

        // Start time of the press; the cookie cutter in UpdateMove cuts by itself once the press
        // is older than one second.
        downPressTime = Time.time;

        if (touching)
        {
            SetState(eState.ES_MOVING);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Release actions are keyed on GameManager's fingerAction, while StartTouching checks
    /// ToolManager's currentTool.
    /// </summary>
    public void StopTouching()
    {
        // Apply done on release of finger
        switch (GameManager.sInst.fingerAction)
        {
            case GameManager.eFingerTool.EFA_SPRINKLES:
            case GameManager.eFingerTool.EFA_HEALTHY:
            case GameManager.eFingerTool.EFA_SWEETS:
            case GameManager.eFingerTool.EFA_CARROTS:
                Shaker.sInst.ApplyFingerUp();
                break;

            case GameManager.eFingerTool.EFA_COOKIE_CUTTER:
                {
                    if (ToolHUDManager.sInst.IsTransitioning() == false)
                    {
                        // A cutter released during a HUD transition does not cut.
                        ToolManager.sInst.TryCutCookie();
                    }
                    break;
                }
        }

        SetState(eState.ES_OFF);

        // Draggability is restored for the next touch, and the state is OFF before the HUD button
        // reset runs.
        dragableTouch = true;
        ToolHUDManager.sInst.ResetParentsButton();
    }

    public void UpdateMove(bool firstPress)
    {
        // Runs before the state check, so parents are shown in the main menu even when no move is
        // in progress.
        if (GameManager.sInst.state == GameManager.eGameState.EGS_MAIN_MENU)
        {
            ToolHUDManager.sInst.ShowParents();
        }

        if (state != eState.ES_MOVING)
            return;

        Vector2 deltaDoughTouchPoint = doughTouchPoint - lastProcessedDoughTouchPoint;
        Vector2 deltaTouchPos = (Vector2)touchPoint - (Vector2)lastTouchPoint;

        // Dough cells a second, so the same finger speed gives the same value at any frame rate.
        float velocity = deltaDoughTouchPoint.magnitude / Time.deltaTime;

        float velocityScale = 1.0f;
        // A negative start turns the limiter off. Above start the strength falls linearly and is
        // floored at minLevel: with start 10, extendLimit 20 and minLevel 0.25, a velocity of 20
        // gives 1 - 10/20 = 0.5, and a velocity of 40 gives -0.5, raised to 0.25.
        if (fd.limiter[(int)GameManager.sInst.fingerAction].start >= 0.0f && velocity > fd.limiter[(int)GameManager.sInst.fingerAction].start)
        {
            velocityScale = (velocity - fd.limiter[(int)GameManager.sInst.fingerAction].start) / fd.limiter[(int)GameManager.sInst.fingerAction].extendLimit;
            velocityScale = 1.0f - velocityScale;

            if (velocityScale < fd.limiter[(int)GameManager.sInst.fingerAction].minLevel)
                velocityScale = fd.limiter[(int)GameManager.sInst.fingerAction].minLevel;
        }

        // The first press decides for the whole stroke whether the finger works at full strength
        // or at the weaker empty-dough scale (height 0 at the touch point).
        if (firstPress)
        {
            if (dm.GetHeight(doughTouchPoint) == 0)
            {
                emptyFingerScale = fd.emptyFingerScale;
            }
            else
            {
                emptyFingerScale = 1.0f;
            }
            // The first press has no drag direction, so the tools get a zero delta and the
            // baseline is set to the current point.
            deltaDoughTouchPoint = Vector3.zero;
            lastProcessedDoughTouchPoint = doughTouchPoint;
        }

        // While the main menu is active no tool applies and the baseline does not advance, so that
        // movement is carried into the next applied step.
        if (ToolHUDManager.sInst.IsMainMenuActive() == false)
        {
            switch (GameManager.sInst.fingerAction)
            {
                case GameManager.eFingerTool.EFA_FINGERS:
                    {
                        if (firstPress || deltaDoughTouchPoint.sqrMagnitude > 0.0f)
                        {
                            {
                                float radius = fd.fingerSize;
                                // More fingers on screen give a wider finger, capped at
                                // fingerExtendedSize: with an extended size of 2, four fingers
                                // until extended and two touches, 2*2/4 adds 1; with five touches,
                                // 10/4 is clamped back to 2.
                                radius += Mathf.Clamp(fd.fingerExtendedSize * Input.touchCount / fd.maxFingersTilExtended, 0.0f, fd.fingerExtendedSize);
                                dm.ApplyFingerMove(doughTouchPoint, deltaDoughTouchPoint, radius, fd.fingerStrength * emptyFingerScale * velocityScale);
                                lastProcessedDoughTouchPoint = doughTouchPoint;
                                GameManager.sInst.usedTools[(int)GameManager.sInst.fingerAction] = true;

                            }
                        }
                    }
                    break;

                case GameManager.eFingerTool.EFA_CUT:
                    {
                        if (firstPress || deltaDoughTouchPoint.sqrMagnitude > 0.0f)
                        {
                            {
                                dm.ApplyFingerMove(doughTouchPoint, deltaDoughTouchPoint, fd.cutFingerSize, fd.cutFingerStrength, true);
                                lastProcessedDoughTouchPoint = doughTouchPoint;
                                GameManager.sInst.usedTools[(int)GameManager.sInst.fingerAction] = true;
                            }
                        }
                    }
                    break;

                case GameManager.eFingerTool.EFA_ROLLING_PIN:
                    {
                        if (firstPress || deltaDoughTouchPoint.sqrMagnitude > 0.0f)
                        {
                            VoiceData.sInst.GroupPlaySound("RollDough");
                            dm.ApplyRollingPinMove(doughTouchPoint, deltaDoughTouchPoint, 0.08f, firstPress, false);
                            lastProcessedDoughTouchPoint = doughTouchPoint;
                            GameManager.sInst.usedTools[(int)GameManager.sInst.fingerAction] = true;
                        }
                    }
                    break;

                case GameManager.eFingerTool.EFA_COOKIE_CUTTER:
                    {
                        // The cutter follows every move, even a zero one, with no first-press
                        // check.
                        ToolManager.sInst.ApplyCookieCutterMove(deltaDoughTouchPoint);
                        lastProcessedDoughTouchPoint = doughTouchPoint;
                        GameManager.sInst.usedTools[(int)GameManager.sInst.fingerAction] = true;

                        // After the press has been held for more than one second, a cut is
                        // requested on every later move call.
                        if (downPressTime + 1.0f < Time.time)
                        {
                            //send a request to cut the cookie
                            ToolManager.sInst.TryCutCookie();
                        }
                        break;
                    }
                case GameManager.eFingerTool.EFA_ICING:
                    {
                        if (firstPress || deltaDoughTouchPoint.sqrMagnitude > 0.0f)
                        {
                            // The squeeze sound plays only when the icing call reports true.
                            if (dm.ApplyIcingAction(doughTouchPoint, deltaDoughTouchPoint, 0.001f * velocityScale, firstPress))
                            {
                                VoiceData.sInst.GroupPlaySound("IcingSqueeze");
                            }
                            lastProcessedDoughTouchPoint = doughTouchPoint;
                            GameManager.sInst.usedTools[(int)GameManager.sInst.fingerAction] = true;
                        }
                    }
                    break;
            }
        }

        // Shaker tools use the world-space hit point and lastTouchPoint, not the dough grid, and
        // only its x and y count as movement.
        if (ToolHUDManager.sInst.IsMainMenuActive() == false)
        {
            if (firstPress || deltaTouchPos.sqrMagnitude > 0.0f)
            {
                switch (GameManager.sInst.fingerAction)
                {
                    case GameManager.eFingerTool.EFA_SPRINKLES:
                    case GameManager.eFingerTool.EFA_HEALTHY:
                    case GameManager.eFingerTool.EFA_SWEETS:
                    case GameManager.eFingerTool.EFA_CARROTS:
                        Shaker.sInst.ApplyFinger(touchPoint, touchOffset, touchNormal, touchedObject, firstPress);
                        lastTouchPoint = touchPoint;
                        GameManager.sInst.usedTools[(int)GameManager.sInst.fingerAction] = true;
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Resets the state timer and start frame. Entering ES_MOVING copies the current dough point
    /// into the baseline before the first-press move, so that first delta is zero.
    /// </summary>
    void SetState(eState newState)
    {
        state = newState;

        stateTime = 0;
        stateStartFrame = Time.frameCount;

        switch (newState)
        {
            case eState.ES_MOVING:
                lastProcessedDoughTouchPoint = doughTouchPoint;
                UpdateMove(true);
                break;

            case eState.ES_OFF:
                break;
        }
    }

    /// <summary>
    /// Returns whether the touch counts for dough tools. Setting handledWholeAction tells
    /// ProcessFinger that a scene object consumed the touch and nothing else should run.
    /// </summary>
    bool TouchTest(Vector2 pos, bool firstTouch, ref bool handledWholeAction)
    {
        Ray ray = Camera.main.ScreenPointToRay(pos);

        RaycastHit SprinkleHit;
        RaycastHit CookieHit;

        // Cleared first so a miss or early return leaves no object from a previous call.
        touchedObject = null;

        // Runs before the state switch, so the HUD is tested even in the main menu; it only gates
        // the scene-action branches below.
        bool touchingNGUI = ToolHUDManager.sInst.HUDTouchTestOnly(pos, firstTouch);

        switch (GameManager.sInst.state)
        {
            case GameManager.eGameState.EGS_MAIN_MENU:
                // In the main menu every touch counts and no ray is cast, so the dough point keeps
                // its last value.
                return true;

            case GameManager.eGameState.EGS_DOUGH:
            case GameManager.eGameState.EGS_DECORATING:
            case GameManager.eGameState.EGS_OVEN_TIMER_WAIT:
                break;

            default:
                return false;
        }

        if (GameManager.sInst.IsBingMoment())
        {
            return false;
        }

        int layerMask;
        // Placed sprinkles use the masks that can hit chunks; other tools use the no-chunk masks.
        // First and later touches use different masks.
        if (ToolManager.sInst.currentTool == GameManager.eFingerTool.EFA_SPRINKLES && Shaker.sInst.IsCurrentPlaced())
            layerMask = firstTouch ? fd.layerMaskFirst : fd.layerMaskNotFirst;
        else
            layerMask = firstTouch ? fd.layerMaskFirstNoChunks : fd.layerMaskNotFirstNoChunks;

        // A second ray with the later-touch mask, used only by the cookie-cutter branch to find
        // what lies beneath the cutter.
        bool passedThroughCookie = Physics.Raycast(ray, out CookieHit, 10000, fd.layerMaskNotFirst);

        if (Physics.Raycast(ray, out SprinkleHit, 10000, layerMask))
        {
            touchPoint = SprinkleHit.point;
            touchOffset = SprinkleHit.point - SprinkleHit.collider.transform.position;
            touchNormal = SprinkleHit.normal;

            touchedObject = SprinkleHit.collider.gameObject;

            if (SprinkleHit.collider.gameObject.tag == "Dough" || SprinkleHit.collider.gameObject.tag == "Table")
            {
                // doughTouch is set only on a first touch, so a drag that began elsewhere never
                // turns into a dough touch part-way through.
                if (firstTouch)
                    doughTouch = true;

                if (doughTouch)
                {
                    // In the oven-timer state the touch still counts but the dough point is not
                    // updated.
                    switch (GameManager.sInst.state)
                    {
                        case GameManager.eGameState.EGS_DOUGH:
                        case GameManager.eGameState.EGS_DECORATING:
                            Vector3 localHit = dm.gameObject.transform.InverseTransformPoint(SprinkleHit.point);
                            // Maps local coordinates, centred on the dough object, onto the
                            // 0..width grid: with width 64 and sizeX 2, local x 0.5 gives 0.5*64/2
                            // + 32 = 48, and x -1 gives 0. The clamps below keep hits beyond the
                            // dough inside the grid.
                            doughTouchPoint.x = localHit.x * dm.__doughManager.width / dm.__doughManager.sizeX + dm.__doughManager.width * 0.5f;
                            doughTouchPoint.y = localHit.z * dm.__doughManager.height / dm.__doughManager.sizeY + dm.__doughManager.height * 0.5f;
                            doughTouchPoint.x = Mathf.Clamp(doughTouchPoint.x, 0, dm.__doughManager.width);
                            doughTouchPoint.y = Mathf.Clamp(doughTouchPoint.y, 0, dm.__doughManager.height);
                            break;
                    }
                }

                return true;
            }
            else if (SprinkleHit.collider.gameObject.tag == "ChunkTrigger")
            {
                // The trigger's parent becomes the touched object, and the dough point holds the
                // world hit's x and y rather than a grid cell.
                touchedObject = SprinkleHit.collider.transform.parent.gameObject;
                Global.DebugLog("Hit ChunkTrigger: " + SprinkleHit.collider.gameObject.name);
                doughTouchPoint = SprinkleHit.point;
                doughTouch = true;
                return true;
            }
            else if (SprinkleHit.collider.gameObject.CompareTag("CookieCutter") && firstTouch && !touchWasHUD)
            {
                touchedObject = SprinkleHit.collider.gameObject;
                Global.DebugLog("Hit CookieCutter: " + SprinkleHit.collider.gameObject.name);

                //Make sure we're actually hitting the table.
                Vector3 hitPos;
                // If the second ray hit something, its point is used so the grid position is taken
                // from what lies under the cutter.
                if (passedThroughCookie) { hitPos = CookieHit.point; }
                else { hitPos = SprinkleHit.point; }

                Vector3 localHit = dm.gameObject.transform.InverseTransformPoint(hitPos);
                doughTouchPoint.x = localHit.x * dm.__doughManager.width / dm.__doughManager.sizeX + dm.__doughManager.width * 0.5f;
                doughTouchPoint.y = localHit.z * dm.__doughManager.height / dm.__doughManager.sizeY + dm.__doughManager.height * 0.5f;
                doughTouchPoint.x = Mathf.Clamp(doughTouchPoint.x, 0, dm.__doughManager.width);
                doughTouchPoint.y = Mathf.Clamp(doughTouchPoint.y, 0, dm.__doughManager.height);
                doughTouch = true;

                // The press is stored with ToolManager so the cutter can be moved from where it
                // was grabbed.
                ToolManager.sInst.StorePressedToolOffset(doughTouchPoint);
                ToolManager.sInst.StoreCookieCutterButtonPressed(true);

                return true;
            }
            else if (SprinkleHit.collider.gameObject.tag == "Chunk")
            {
                Global.DebugLog("Hit Chunk: " + SprinkleHit.collider.gameObject.name);
                // As with triggers, this is a world-space point, not a grid cell.
                doughTouchPoint = SprinkleHit.point;
                doughTouch = true;
                return true;
            }
            else if (!touchingNGUI && SprinkleHit.collider.gameObject.tag == "MoreDough" && ToolHUDManager.sInst.IsMainMenuActive() && !ToolHUDManager.sInst.IsTransitioningQuickly())
            {
                GameManager.sInst.Action_RequestMoreDough();

                handledWholeAction = true;
                return false;
            }
            else if (!touchingNGUI && SprinkleHit.collider.gameObject.tag == "FlopBody" && ToolHUDManager.sInst.IsMainMenuActive() && !ToolHUDManager.sInst.IsTransitioningQuickly())
            {
                GameManager.sInst.Action_ProdFlop(false);

                handledWholeAction = true;
                return false;
            }
            else if (!touchingNGUI && SprinkleHit.collider.gameObject.tag == "BingBody" && ToolHUDManager.sInst.IsMainMenuActive() && !ToolHUDManager.sInst.IsTransitioningQuickly())
            {
                // During the two listed states a touch on that body falls through to the log line
                // below and is not handled.
                if (BingAnimationManager.sInst.state != BingAnimationManager.eBingState.EBS_BING_MOMENT_BREAK_DOUGH)
                {
                    if (BingAnimationManager.sInst.state != BingAnimationManager.eBingState.EBS_BING_MOMENT_ROLLING_ADVICE)
                    {
                        GameManager.sInst.Action_ProdBing(false);

                        handledWholeAction = true;
                        return false;
                    }
                }
            }
            else if (!touchingNGUI && SprinkleHit.collider.gameObject.tag == "BakeCookies" && ToolHUDManager.sInst.IsMainMenuActive() && !ToolHUDManager.sInst.IsTransitioningQuickly())
            {
                GameManager.sInst.Action_BakeCookie();

                handledWholeAction = true;
                return false;
            }
            else if (!touchingNGUI && SprinkleHit.collider.gameObject.tag == "NagFlop")
            {
                GameManager.sInst.Action_NagFlop();
                handledWholeAction = true;
                return false;
            }

            // Any other hit is logged and rejected.
            Global.DebugLog("Hit: " + SprinkleHit.collider.gameObject.name);
        }

        return false;
    }
}
