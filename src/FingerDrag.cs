using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;


/// <summary>
/// This is a singleton that turns mouse or touch input into calls on FingerDragHandler slots.
/// </summary>
public class FingerDrag : MonoBehaviour
{
    public static FingerDrag sInst;
	public float fingerSize = 6;
	public float cutFingerSize = 1;
	public float cutFingerStrength = 10;
	public float fingerExtendedSize = 5;
	public int maxFingersTilExtended = 4;
	public float fingerStrength = 0.005f;
	public float emptyFingerScale = 2;
	public int maxFingers = 16;//slow with more than a certain quantity. Might be screen
	FingerDragHandler[] fingers;
	public DoughModifier dough;
	public DoughManager fingerOwner;//Who's fingers stuck in the mix?

	//Another velocity limiter experiment
	[System.Serializable]
	public class VelLimiter
	{
		public float start;
		public float extendLimit;
		public float minLevel;
	}
	public VelLimiter[] limiter;

	//vals for joint mode
    public int __activeFingers;
    public Vector2 __averageDoughPos;

    public static float lastPressTime;
    /// <summary>
    /// Whether the game should mute due to player inactivity
    /// This (currently) mutes after a certain time after PRESSING, rather than any other form of interaction.
    /// 05-02-15: Unmuting after any meaningful input, rather than only when mouse down / first finger down
    /// </summary>
    /// <returns></returns>
    public static bool IsMutingIdle()
    {
        // Idle time counts from lastPressTime.
        return (Time.time - lastPressTime > ConversationManager.IDLE_MUTE_TIME);
    }

    /// <summary>
    /// Warn that we're about to mute due to player inactivity 
    /// ... well, 75% to warn ;)
    /// </summary>
    /// <returns></returns>
    public static bool IsMutingNearlyIdle()
    {
        return (Time.time - lastPressTime > ConversationManager.IDLE_MUTE_TIME*0.75f);
    }

    void Awake()
    {
        Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);

        sInst = this;

        // Masks are used for raycasts. The masks used on the first contact also reach menu
        // buttons, chunk triggers and the cookie cutter, while the later ones hit only dough and
        // table.
        layerMaskFirst = LayerMask.GetMask("Dough", "Chunks", "Table", "ChunkTrigger", "SceneMenuButton", "CookieCutter");
		layerMaskNotFirst = LayerMask.GetMask("Dough", "Chunks", "Table");
		layerMaskFirstNoChunks = LayerMask.GetMask("Dough", "Table", "SceneMenuButton", "CookieCutter");
		layerMaskNotFirstNoChunks = LayerMask.GetMask("Dough", "Table");
		layerCookieCutterButton = LayerMask.GetMask ("CookieCutterButton");
    }

    public void Init()
    {
        // Init must run before ProcessInput finds any touches, because those index fingers without
        // a null check.
        fingers = new FingerDragHandler[maxFingers];
        for (int i = 0; i < maxFingers; i++)
            fingers[i] = new FingerDragHandler(dough, this);
    }

    public void AssignFingerDrag(DoughManager newDMgr, bool icing = false)
    {
        // The previous owner loses its reference, so only one DoughManager holds the drag at a
        // time.
        newDMgr.fingerDrag = FingerDrag.sInst;
        if(sInst.fingerOwner != null && sInst.fingerOwner != newDMgr)
            sInst.fingerOwner.fingerDrag = null;
        sInst.fingerOwner = newDMgr;
        for(int i = 0; i < maxFingers; i++)
        {
            fingers[i].SetDoughModifier(icing ? newDMgr.icingDMod : newDMgr.doughDMod);
        }
    }
    static Vector2 lastMousePos;

	public int layerMaskFirst;
	public int layerMaskNotFirst;
	public int layerMaskFirstNoChunks;
	public int layerMaskNotFirstNoChunks;
	public int layerCookieCutterButton;

    // Update is called once per frame
    public void ProcessInput()
    {
        __activeFingers = 0;
        __averageDoughPos = Vector3.zero;

        // The mouse is used only when there are no touches, and it always drives slot 0.
        if (Input.touchCount == 0 &&
            fingers != null)
        {
            if (Input.GetMouseButtonDown(0))
            {
                fingers[0].ProcessFinger(
                    TouchPhase.Began,
                    Input.mousePosition,
                    (Vector2)Input.mousePosition - lastMousePos,
                    0);
            }
            else if (Input.GetMouseButtonUp(0))
            {
                fingers[0].ProcessFinger(
                    TouchPhase.Ended,
                    Input.mousePosition,
                    (Vector2)Input.mousePosition - lastMousePos,
                    0);
            }
            else if (Input.GetMouseButton(0))
            {
                bool moved = (Vector2)Input.mousePosition != lastMousePos;
                fingers[0].ProcessFinger(
                    moved ? TouchPhase.Moved : TouchPhase.Stationary,
                    Input.mousePosition,
                    (Vector2)Input.mousePosition - lastMousePos,
                    0);
            }
        }

        // The last mouse position updates every frame, even during touch, so the next click's
        // delta stays small.
        lastMousePos = Input.mousePosition;
        
        Vector2 averageMultiTouch = Vector2.zero;
        if (Input.touchCount > 0)
        {
            for (int i = 0; i < Input.touchCount; i++)
                averageMultiTouch += Input.touches[i].position;
            averageMultiTouch /= Input.touchCount;
        }

        int fingerCount = 0;

        // Handle screen touches.
        for (int i = 0; i < Input.touchCount; ++i)
        {
            // Ignore touches that land on UI.
            if (!IsGUIButton(Input.touches[i].position))
            {
                // Set the dough mesh vertex or iteration of vertices to move by amount indicated by touch finger indexed at i

                fingers[Input.touches[i].fingerId + 1].ProcessFinger(
                    Input.touches[i].phase,
                    ToolManager.sInst.IsAveragePosTool() ? averageMultiTouch : (Vector2)Input.touches[i].position,
                    Input.touches[i].deltaPosition,
                    fingerCount);
                // fingerCount counts only touches that reach the dough, not touches on UI.
                fingerCount++;
        
                if (!ToolManager.sInst.IsMultiTouchTool())
                {
                    // Tools without multi-touch use only the first touch that is not on UI.
                    break;
                }
            }
        }

        // Fingers add their points through AddAveragePos during ProcessFinger. The sum becomes a
        // mean only when at least one finger added a point.
        if (__activeFingers > 0)
        {
            // Average to calculate the position.
            __averageDoughPos /= __activeFingers;
        }
    }

    public bool IsGUIButton(Vector2 pos)
    {
        List<RaycastResult> hits = new List<RaycastResult>();
        PointerEventData ped = new PointerEventData(EventSystem.current);
        ped.position = pos;

        EventSystem.current.RaycastAll(ped, hits);

        foreach (RaycastResult rr in hits)
        {
            // Layer 5 is Unity's built-in UI layer.
            if (rr.gameObject.layer == 5/*is UI*/)
            {
                return true;
            }
        }

        return false;
    }

	public void AddAveragePos(Vector2 doughPoint)
	{
        __averageDoughPos += doughPoint;
        __activeFingers++;
	}

}
