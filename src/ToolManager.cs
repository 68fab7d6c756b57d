/*
 * Moves the on-screen tool models over the dough and switches between them: choosing a tool,
 * fading models in and out, and moving and turning the active model to follow the touch.
 * SelectTool fades out the old tool through DisableCurrentTool, then StartTool places the new
 * model at a default dough position. UpdateTool takes a dough-space touch position and press state
 * on each call, and finds press and release edges by comparing with wasPressed. The cookie cutter
 * has its own path: InitCookieCutterTouch, ApplyCookieCutterMove and StorePressedToolOffset keep
 * lastDoughPos and pressedToolDoughOffset, and TryCutCookie cuts at their difference. moveDistance
 * builds up while dragging and decays over time, and it blocks a cut once it passes 0.5.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToolManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake; Awake asserts that no other instance has claimed it yet.
	/// </summary>
	public static ToolManager sInst;

	/// <summary>
	/// Indexed by (int)eFingerTool. Slots 3 and 6 are replaced at runtime from cutters and
	/// icingTubes, and a slot may be null, which UpdateTool and DisableCurrentTool check.
	/// </summary>
	public GameObject[] tools;
	public GameObject[] cutters;
	public GameObject[] icingTubes;
	public GameObject[] shakers;
	public GameObject shakerRootObject;
	/// <summary>
	/// Per-tool factors, indexed like tools, that set the fraction of the gap closed on each
	/// pressed call; a first press always uses 1, which snaps.
	/// </summary>
	public float[] toolPositionLerp;
	public float[] toolRotationLerp;
	public Animator shakerAnim;
	public bool __toolActive;

	public GameManager.eFingerTool currentTool { get; private set; }

	/// <summary>
	/// Dough-space point where the cut and rolling-pin tools appear when selected.
	/// </summary>
	Vector2 defaultToolDoughPos = new Vector2(64, 15);
	float defaultRaisedToolHeight = 0.1f;

	/// <summary>
	/// Drag amount kept between 0 and 1; MovedTool reports true above 0.5.
	/// </summary>
	public float moveDistance;

	public float cookieCutHoldTime = 0.6f;
	public float cookieCutDriftLimit = 2.0f;
	public float timeToolPicked;
	/// <summary>
	/// Scales dough-space drag into moveDistance; with 0.2, a 3-unit drag adds 0.6.
	/// </summary>
	public float holdMoveScale = 0.2f;
	/// <summary>
	/// moveDistance decays by deltaTime divided by this on every call; with 0.5, a full 1.0 falls
	/// to 0.5 in 0.25 seconds.
	/// </summary>
	public float holdCutScale = 0.5f;

	bool actionDone;

	/// <summary>
	/// Gap between the touch point and the cutter's own position; the cutter sits at lastDoughPos
	/// minus this.
	/// </summary>
	Vector2 pressedToolDoughOffset;
	public bool cookieCutterButtonPressed;
	Vector2 lastDoughPos;
	/// <summary>
	/// True after SelectTool until a position is recorded; while true, StorePressedToolOffset adds
	/// nothing.
	/// </summary>
	bool lastDoughPosUnset;
	Vector2 lastMoveDoughPos;
	Vector2 downDoughPos;
	float downTime;
	Quaternion targetRot;
	/// <summary>
	/// Press state from the previous UpdateTool call, used to find press and release edges.
	/// </summary>
	bool wasPressed;
	bool blockingAction;
	Vector2 lastTouchOffset;

	/// <summary>
	/// Minimum dough-space drag before the rolling pin or knife turns to face the stroke.
	/// </summary>
	public float rollThreshold = 2.0f;

	void Awake() {
		// A second ToolManager trips this assert before it replaces the singleton.
		Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);
		sInst = this;
	}

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update() {
	}

	public void SelectTool(GameManager.eFingerTool tool) {
		SelectTool(tool, false);
	}

	/// <summary>
	/// Returns whether current tool requires the player to use multiple fingers to use it
	/// </summary>
	public bool IsMultiTouchTool() {
		// Fingers, rolling pin and cookie cutter count as multi-touch; every other tool does not.
		switch (currentTool) {
			case GameManager.eFingerTool.EFA_FINGERS:
			case GameManager.eFingerTool.EFA_ROLLING_PIN:
			case GameManager.eFingerTool.EFA_COOKIE_CUTTER:
				return true;
			default:
				return false;
		}
	}

	/// <summary>
	/// Only the cut tool and the rolling pin return true.
	/// </summary>
	public bool IsAveragePosTool() {
		switch (currentTool) {
			case GameManager.eFingerTool.EFA_CUT:
			case GameManager.eFingerTool.EFA_ROLLING_PIN:
			return true;
		}

		return false;
	}

	public void SelectTool(GameManager.eFingerTool tool, bool setDefault) {
		// Call this function to select a tool

		bool playSound = false;

		// Reselecting the same tool skips the fade-out and the timestamp. Leaving icing flags the
		// dough's icing modifier to rebuild its collider.
		if (tool != currentTool) {
			if (currentTool == GameManager.eFingerTool.EFA_ICING) {
				if (GameManager.sInst.activeDough && GameManager.sInst.activeDough.icingDMod) {
					GameManager.sInst.activeDough.icingDMod.updateCollider = true;
				}
			}

			DisableCurrentTool();
			timeToolPicked = Time.time;

			if (Global.RandomPercentage(25) && (GameManager.sInst.state == GameManager.eGameState.EGS_DOUGH || GameManager.sInst.state == GameManager.eGameState.EGS_DECORATING)) {
				playSound = true;
			}
		}

		// Cleared even when the same tool is reselected, so StorePressedToolOffset starts fresh.
		pressedToolDoughOffset = Vector3.zero;
		lastDoughPosUnset = true;

		StartTool(tool);
		// The HUD is given GameManager.fingerAction, not the tool argument.
		ToolHUDManager.sInst.SetTool(GameManager.sInst.fingerAction);
	}

	public void ResetDoughPosition() {
		// Half the width and a third of the height; a 128 by 90 base gives (64, 30).
		lastDoughPos = new Vector2(GameManager.sInst.playerDough.baseWidth / 2, GameManager.sInst.playerDough.baseHeight / 3);
	}

	public void ShowCurrentTool() {
		StartTool(currentTool);
	}

	void StartTool(GameManager.eFingerTool newTool) {
		// Called when the player switches tools

		if (currentTool != newTool) {
			// Only a switch into the cookie cutter resets its position, so reselecting the cutter
			// keeps it where it was.
			switch (newTool) {
				case GameManager.eFingerTool.EFA_COOKIE_CUTTER:
					ResetDoughPosition();
					break;
			}
		}

		currentTool = newTool;
		// Dough smoothing is on only while the rolling pin is the current tool.
		GameManager.sInst.playerDough.doughSmooth = (currentTool == GameManager.eFingerTool.EFA_ROLLING_PIN);

		// Only these three tools are faded in and placed here; the others appear when pressed in
		// UpdateTool.
		switch (newTool) {
			case GameManager.eFingerTool.EFA_CUT:
				tools[(int)currentTool].GetComponent<ObjectFader>().Fade(true);
				UpdateToolPosition(defaultToolDoughPos, defaultRaisedToolHeight, false);
				// Set after UpdateToolPosition, because that call applies the stale targetRot at
				// its end.
				tools[(int)currentTool].transform.rotation = Quaternion.AngleAxis(-90, Vector3.left) * Quaternion.AngleAxis(180, Vector3.forward);
				break;
			case GameManager.eFingerTool.EFA_ROLLING_PIN:
				tools[(int)currentTool].GetComponent<ObjectFader>().Fade(true);
				UpdateToolPosition(defaultToolDoughPos, defaultRaisedToolHeight, false);
				tools[(int)currentTool].transform.rotation = Quaternion.AngleAxis(90, Vector3.left) * Quaternion.FromToRotation(Vector3.forward, Vector3.up);
				break;
			case GameManager.eFingerTool.EFA_COOKIE_CUTTER:
				UpdateToSelectedCutter();
				tools[(int)currentTool].GetComponent<ObjectFader>().Fade(true);
				UpdateToolPosition(defaultToolDoughPos, 0, false);
				// The cutter faces the dough's yaw plus 180 degrees. targetRot is also stored so
				// that later UpdateToolPosition calls keep this rotation.
				targetRot = Quaternion.Euler(270, 180 + GameManager.sInst.playerDough.transform.eulerAngles.y, 0);
				tools[(int)currentTool].transform.localRotation = Quaternion.Euler(270, 180 + GameManager.sInst.playerDough.transform.eulerAngles.y, 0);
				// A zero move places the cutter at lastDoughPos minus the press offset, at cutter
				// height; UpdateCookieCutter then refreshes its cut-preview visibility.
				ApplyCookieCutterMove(Vector2.zero);
				UpdateCookieCutter();
				break;
		}
	}

	public void UpdateToSelectedCutter() {
		// Slot 3 of tools takes the cutter model chosen in fingerActionIndex[3].
		tools[3] = cutters[GameManager.sInst.fingerActionIndex[3]];
	}

	public void UpdateIcingTube() {
		// The old tube is faded out before slot 6 is replaced, so it does not stay visible once it
		// leaves the array.
		tools[6].GetComponent<ObjectFader>().Fade(false, true);
		tools[6] = icingTubes[GameManager.sInst.fingerActionIndex[6]];
	}

	public void UpdateShaker(GameManager.eFingerTool tool) {
		// The chosen shaker's mesh is copied onto the shared root object. The mesh comes from
		// index 7, but Shaker is given the passed tool's own index.
		shakerRootObject.GetComponent<MeshFilter>().mesh = shakers[GameManager.sInst.fingerActionIndex[7]].GetComponent<MeshFilter>().mesh;
		Shaker.sInst.SetShaker(tool, GameManager.sInst.fingerActionIndex[(int)tool]);
	}

	public void DisableCurrentTool() {
		// A null slot is skipped, but the shaker and icing cleanup below still runs.
		if (tools[(int)currentTool]) {
			tools[(int)currentTool].GetComponent<ObjectFader>().Fade(false);
		}

		switch (currentTool) {
			case GameManager.eFingerTool.EFA_SPRINKLES:
			case GameManager.eFingerTool.EFA_HEALTHY:
			case GameManager.eFingerTool.EFA_SWEETS:
			case GameManager.eFingerTool.EFA_CARROTS:
				Shaker.sInst.EndShaker();
				break;
			case GameManager.eFingerTool.EFA_ICING:
				if (GameManager.sInst.activeDough && GameManager.sInst.activeDough.icingDMod) {
					// Switching away from icing marks the dough as iced.
					GameManager.sInst.activeDough.touchedIcing = true;
				}
				break;
		}
	}

	public void UpdateToolPosition(Vector2 doughPos, float up, bool lerp) {
		// DoughPosToLocal turns a dough coordinate plus a height into the model's local position;
		// with lerp, each call moves the model a fraction of the way.
		Vector3 targetPos = GameManager.sInst.activeDough.DoughPosToLocal(doughPos, up);

		if (lerp) {
			tools[(int)currentTool].transform.localPosition = Vector3.Lerp(tools[(int)currentTool].transform.localPosition, targetPos, toolPositionLerp[(int)currentTool]);
		} else {
			tools[(int)currentTool].transform.localPosition = targetPos;
		}

		// Rotation is always forced to targetRot, whatever the position mode.
		tools[(int)currentTool].transform.rotation = targetRot;
	}

	public void UpdateTool(Vector2 doughPos, bool pressed) {
		bool justPressed = pressed && !wasPressed;
		bool justReleased = !pressed && wasPressed;

		// Other states return before wasPressed and moveDistance are updated, so edge tracking and
		// drag decay pause there.
		switch (GameManager.sInst.state) {
			case GameManager.eGameState.EGS_DOUGH:
			case GameManager.eGameState.EGS_DECORATING:
				break;
			default:
				return;
		}

		if (justPressed) {
			downDoughPos = doughPos;
			lastDoughPos = downDoughPos;
			// hack to make it work more responsively whereever you tap on the dough
			lastDoughPos.y -= rollThreshold * 2;
			downTime = Time.unscaledTime;
			moveDistance = 0.0f;
			lastMoveDoughPos = doughPos;
			actionDone = false;
			__toolActive = true;
		}

		switch (currentTool) {
			case GameManager.eFingerTool.EFA_ROLLING_PIN:
				if (justPressed) {
					lastDoughPos = doughPos;
					lastDoughPosUnset = false;
					targetRot = tools[(int)currentTool].transform.rotation;
				}

				// lastDoughPos moves only when the drag passes the threshold, so small jitter does
				// not spin the pin.
				if ((doughPos - lastDoughPos).magnitude > rollThreshold) {
					targetRot = Quaternion.AngleAxis(90, Vector3.left) * Quaternion.FromToRotation((doughPos - lastDoughPos).normalized, Vector3.up);
					lastDoughPos = doughPos;
					lastDoughPosUnset = false;
				}
				break;
			case GameManager.eFingerTool.EFA_CUT:
				if (justPressed) {
					targetRot = tools[(int)currentTool].transform.rotation;
				}

				if ((doughPos - lastDoughPos).magnitude > rollThreshold) {
					Vector3 dz = (doughPos - lastDoughPos);
					// Folding into -90..90 makes opposite strokes give the same blade angle. (0,
					// 1) gives 0, and (0, -1) gives -180 plus 180, also 0.
					float rotz = Mathf.Atan2(dz.y, dz.x) * Mathf.Rad2Deg - 90;

					// Jump rotation to nearest 180 degrees

					if (rotz > 90) {
						rotz -= 180;
					}

					if (rotz < -90) {
						rotz += 180;
					}

					targetRot = Quaternion.AngleAxis(-90, Vector3.left) * Quaternion.AngleAxis(rotz + 180, Vector3.forward);
					lastDoughPos = doughPos;
					lastDoughPosUnset = false;
				}
				break;
			default:
				if (justPressed) {
					lastDoughPos = doughPos;
					lastDoughPosUnset = false;

					if (tools[(int)currentTool]) {
						targetRot = tools[(int)currentTool].transform.rotation;
					}
				}
				break;
		}

		if (tools[(int)currentTool]) {
			if (pressed) {
				// The first pressed call snaps the position and rotation; later calls smooth them
				// with the per-tool factors.
				float posLerp = justPressed ? 1.0f : toolPositionLerp[(int)currentTool];
				float rotLerp = justPressed ? 1.0f : toolRotationLerp[(int)currentTool];
				Vector3 targetPos = Vector3.zero;
				bool followingTouch = false;

				switch (currentTool) {
					case GameManager.eFingerTool.EFA_CUT:
						targetPos = GameManager.sInst.activeDough.DoughPosToLocal(doughPos, 0);
						followingTouch = true;
						break;
					case GameManager.eFingerTool.EFA_ROLLING_PIN:
						// Raised by the dough height, the pin radius and 0.018, so the pin rests
						// on the dough surface.
						targetPos = GameManager.sInst.activeDough.DoughPosToLocal(doughPos, GameManager.sInst.activeDough.DoughHeight(doughPos) + GameManager.sInst.activeDough.doughDMod.rollingPinWorldRadius + 0.018f);

						// Turns of more than 90 degrees, and the first press, snap instead of
						// lerping.
						if (Quaternion.Angle(tools[(int)currentTool].transform.rotation, targetRot) <= 90f && !justPressed) {
							followingTouch = true;
						} else {
							followingTouch = false;
						}
						break;
					case GameManager.eFingerTool.EFA_COOKIE_CUTTER:
						UpdateCookieCutter();
						break;
					default:
						// Other tools sit on the dough surface and keep their current rotation.
						targetPos = GameManager.sInst.activeDough.DoughPosToLocal(doughPos, GameManager.sInst.activeDough.DoughHeight(doughPos));

						followingTouch = false;
						targetRot = tools[(int)currentTool].transform.rotation;
						break;
				}

				if (currentTool == GameManager.eFingerTool.EFA_COOKIE_CUTTER) {
					// Do nothing
				} else if (currentTool == GameManager.eFingerTool.EFA_ICING) {
					tools[(int)currentTool].transform.localPosition = Vector3.Lerp(tools[(int)currentTool].transform.localPosition, targetPos, posLerp);

					// Every icing tube is moved with the active one, so a tube swapped in by
					// UpdateIcingTube starts at the same spot.
					for (int i = 0; i < icingTubes.Length; i++) {
						if (icingTubes[i] != tools[(int)currentTool]) {
							icingTubes[i].transform.localPosition = tools[(int)currentTool].transform.localPosition;
						}
					}
				} else {
					tools[(int)currentTool].transform.localPosition = Vector3.Lerp(tools[(int)currentTool].transform.localPosition, targetPos, posLerp);
				}

				if (currentTool == GameManager.eFingerTool.EFA_SPRINKLES || currentTool == GameManager.eFingerTool.EFA_HEALTHY || currentTool == GameManager.eFingerTool.EFA_SWEETS || currentTool == GameManager.eFingerTool.EFA_CARROTS) {
					// Shakers fade in and restart the Shake animation only while the current
					// shaker is not placed.
					if (!Shaker.sInst.IsCurrentPlaced()) {
						tools[(int)currentTool].GetComponent<ObjectFader>().Fade(true);
						shakerAnim.StopPlayback();
						shakerAnim.Play("Shake");
					}
				} else if (currentTool == GameManager.eFingerTool.EFA_ICING) {
					tools[(int)currentTool].GetComponent<ObjectFader>().Fade(true);
				}

				// The cutter's rotation is handled by StartTool and its position by
				// ApplyCookieCutterMove.
				if (currentTool != GameManager.eFingerTool.EFA_COOKIE_CUTTER) {
					if (followingTouch) {
						tools[(int)currentTool].transform.rotation = Quaternion.Lerp(tools[(int)currentTool].transform.rotation, targetRot, rotLerp);
					} else {
						tools[(int)currentTool].transform.rotation = targetRot;
					}
				}
			} else if (justReleased) {
				switch (currentTool) {
					case GameManager.eFingerTool.EFA_COOKIE_CUTTER: {
							__toolActive = false;
						}
						break;
					case GameManager.eFingerTool.EFA_ICING:
						__toolActive = false;
						tools[(int)currentTool].GetComponent<ObjectFader>().Fade(false);
						// Releasing icing refreshes the dough UVs and stops the squeeze sound.
						GameManager.sInst.activeDough.UpdateUVs(true);

						com.draritec.lib.Sounds.Stop("IcingSqueeze");
						break;
					case GameManager.eFingerTool.EFA_SPRINKLES:
						// When fingerAction is still sprinkles, FinishShaker runs and __toolActive
						// is left as it is.
						if (GameManager.sInst.fingerAction == GameManager.eFingerTool.EFA_SPRINKLES) {
							Shaker.sInst.FinishShaker();
						} else {
							__toolActive = false;
						}
						break;
					case GameManager.eFingerTool.EFA_HEALTHY:
					case GameManager.eFingerTool.EFA_SWEETS:
					case GameManager.eFingerTool.EFA_CARROTS:
						__toolActive = false;
						tools[(int)currentTool].GetComponent<ObjectFader>().Fade(false);
						Shaker.sInst.ShakeStop();
						break;
					case GameManager.eFingerTool.EFA_ROLLING_PIN:
						__toolActive = false;
						com.draritec.lib.Sounds.Stop("RollDough");
						break;
					case GameManager.eFingerTool.EFA_CUT:
						__toolActive = false;
						break;
					default:
						__toolActive = false;
						tools[(int)currentTool].GetComponent<ObjectFader>().Fade(false);
						break;
				}
			}
		}

		wasPressed = pressed;

		if (pressed) {
			// Only movement while pressed adds to moveDistance, capped at 1.
			moveDistance += (doughPos - lastMoveDoughPos).magnitude * holdMoveScale;

			if (moveDistance > 1.0f) {
				moveDistance = 1.0f;
			}
		}

		moveDistance -= Time.deltaTime / holdCutScale;

		if (moveDistance < 0.0f) {
			moveDistance = 0.0f;
		}

		// Tracked even when not pressed, so each call measures movement from the call before.
		lastMoveDoughPos = doughPos;
	}

	void UpdateCookieCutter() {
		bool canFreeCut = true;
		bool canDriftCut = true;

		// Result 1 clears the free-cut flag, 2 clears the drift flag, 3 clears both, and any other
		// value keeps both.
		switch (GameManager.sInst.playerDough.GetComponent<DoughCutter>().TestCutterCut(GameManager.sInst.fingerActionIndex[(int)currentTool], lastDoughPos - pressedToolDoughOffset)) {
			case 1:
				canFreeCut = false;
				break;
			case 2:
				canDriftCut = false;
				break;
			case 3:
				canFreeCut = false;
				canDriftCut = false;
				break;
		}

		// Preview visibility is updated only in the table view.
		if (GameManager.sInst.viewState == GameManager.eViewState.EVS_TABLE) {
			tools[(int)currentTool].GetComponent<CookieCutter>().SetVisibility(canDriftCut, canFreeCut);
		}
	}

	public void ForceFadeCurrentTool() {
		tools[(int)currentTool].GetComponent<ObjectFader>().Fade(false);
	}

	public void StorePressedToolOffset(Vector2 doughPos) {
		if (!lastDoughPosUnset) {
			// Adds the touch's gap from the cutter's last point, so the cutter keeps its offset
			// under the finger while dragged.
			pressedToolDoughOffset += doughPos - lastDoughPos;
		}

		Global.DebugLog("StorePressedToolOffset: " + pressedToolDoughOffset + "  pos: " + doughPos + "   lastPos: " + lastDoughPos);
	}

	public void StoreCookieCutterButtonPressed(bool pressed) {
		cookieCutterButtonPressed = pressed;
	}

	public void ResetPressedToolOffset() {
		pressedToolDoughOffset = Vector3.zero;
	}

	public void InitCookieCutterTouch(Vector2 doughTouchPoint, GameObject touchedObject) {
		// A touch that misses the cutter moves it under the touch and clears the offset; touching
		// the cutter itself keeps the offset.
		if (touchedObject != tools[(int)currentTool]) {
			Vector3 targetPos = GameManager.sInst.activeDough.DoughPosToLocal(doughTouchPoint, GameManager.sInst.activeDough.dc.CutterHeight(GameManager.sInst.fingerActionIndex[(int)currentTool], doughTouchPoint));
			tools[(int)currentTool].transform.localPosition = targetPos;
			ResetPressedToolOffset();
		}

		lastDoughPos = doughTouchPoint;
		lastDoughPosUnset = false;
		sInst.ApplyCookieCutterMove(Vector2.zero);
		UpdateCookieCutter();
	}

	public void ApplyCookieCutterMoveAbs(Vector2 pos) {
		// Turns an absolute dough position into a move relative to lastDoughPos.
		ApplyCookieCutterMove(pos - lastDoughPos);
	}

	public void ApplyCookieCutterMove(Vector2 doughOffset) {
		// With lastDoughPos (60, 20), a move of (2, 0) and a press offset of (1, 1), lastDoughPos
		// becomes (62, 20) and the cutter is placed at (61, 19).
		Vector2 dp = lastDoughPos + doughOffset;
		Vector2 p = (dp - pressedToolDoughOffset);
		Vector3 targetPos = GameManager.sInst.activeDough.DoughPosToLocal(p, GameManager.sInst.activeDough.dc.CutterHeight(GameManager.sInst.fingerActionIndex[(int)currentTool], p));
		tools[(int)currentTool].transform.localPosition = targetPos;
		lastDoughPos = dp;
		lastDoughPosUnset = false;

		lastTouchOffset = doughOffset;
	}

	public void TryCutCookie() {
		// A cut is tried only while the tool has not been dragged and the button flag is set. The
		// flag is cleared whether or not the cut succeeds.
		if (!MovedTool() && cookieCutterButtonPressed) {
			if (GameManager.sInst.playerDough.GetComponent<DoughCutter>().CutCookie(GameManager.sInst.fingerActionIndex[(int)currentTool], lastDoughPos - pressedToolDoughOffset)) {
				tools[(int)currentTool].GetComponent<CookieCutter>().SetVisibility(false);
				__toolActive = false;
				// After a successful cut, wasPressed is cleared so the next touch is treated as a
				// new press.
				wasPressed = false;
			}

			cookieCutterButtonPressed = false;
		}
	}

	public bool MovedTool() {
		return moveDistance > 0.5f;
	}

	void OnGUI() {
	}
}
