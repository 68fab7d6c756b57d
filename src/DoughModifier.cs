/*
 * Keeps a grid-shaped height field for a dough mesh and lets finger, rolling pin and icing input
 * reshape it. StartDough sizes the grid, copies the mesh arrays and allocates paired height and
 * velocity buffers. Finger and pin input then write per-vertex velocities into vel0, while icing
 * raises vertex y and blends colours directly. ProcessDoughMovement passes the buffers to
 * DoughModifierFn.ProcessDough, swaps front and back buffers and clears vel0; ApplyMesh, UpdateUVs
 * and UpdateCols copy verts, uvs and cols back to the Mesh. Heights are indexed y * meshWidthV +
 * x, and velocities are x,y pairs at twice that index.
 */
using UnityEngine;
using System.Runtime.InteropServices;


public class DoughModifier : MonoBehaviour {
	public const float rollingPinWorldOffset = 0.018f;
	/// <summary>
	/// Length of the rollDirs ring buffer; without forceAction a rolling pin stroke only acts from
	/// the fourth sample onward.
	/// </summary>
	private const int numAverages = 4;

	public DoughManager __doughManager;
	
	// sizes
	public int meshWidth, meshHeight;
	public float meshScale;
	public float doughAddSize;
	public float rollingPinRadiusFrac = 0.02f;
	public float rollingPinLengthFrac = 0.15f;
	public float rollingPinWorldRadius;
	float rollingPinRadius, rollingPinLength;
	public float minRollingThickness = 0.1f;
	public float doughAddSizeBing = 0.25f;
	public float doughAddSizePlayer = 0.14f;
	public float doughAddAmount = 0.004f;
	public float doughInitAmount = 0.009f;
	public float rollingDirectionThreshold = 0.8f;
	public float icingThicknessFrac = 0.025f;
	float icingThickness;
	public float maxIcingSteepness = 0.005f;

	// vertices
	public int meshWidthV;
	int meshHeightV;

	// collider detection
	public bool updateCollider = false;

	// start cookie with icing?
	public bool isIcing;

	/// <summary>
	/// Height maps to uv.y as y * 10 + 0.5 + offset, so a vertex at y 0.01 gets 0.01 * 10 + 0.5 +
	/// 0.07 = 0.67 before clamping.
	/// </summary>
	float heightUVScale = 10f;
	float heightUVOffset = 0.07f;
	public float heightUVOffsetIcing = 0.04f;
	
	public float mass;
	public int calcMode = 0;
	public int smoothMode = 0;
	public int iterations;

	public float yScale = 0.01f;

	public Mesh mainMesh;
	public MeshCollider mainMeshCollider;
	/// <summary>
	/// vel0 and h0 are the current state that input writes into; vel1 and h1 are filled by
	/// ProcessDough and then swapped in. Velocity arrays hold two floats per vertex.
	/// </summary>
	public float[] vel0, vel1, h0, h1;
	public Vector3[] verts;
	public Vector2[] uvs;
	public Color32[] cols;
	/// <summary>
	/// The last numAverages drag moves, with averageRollDirTotal kept as their running sum so the
	/// average needs no loop.
	/// </summary>
	Vector2[] rollDirs = new Vector2[numAverages];

	/// <summary>
	/// Flipped on every ProcessDoughMovement call and handed to the processing routine.
	/// </summary>
	bool forwardPass = false;

	Vector2 averageRollDirTotal = new Vector2(0,0);
	int numDrags = 0;
	int lastAvgIdx = 0;

	public int cutterVelIterations = 3;


	/// <summary>
	/// Grows by scaled finger strength and is used to decide when to notify ConversationManager.
	/// </summary>
	public float doughPushingAmount { get; private set; }

	public float doughRollingAmount { get; private set; }

	/// <summary>
	/// Height floor for rolling: the pin never pushes a vertex's height below this value.
	/// </summary>
	public static float targetRollingThickness = 0.005f;
	
	void Awake() {
		iterations = 1;
		smoothMode = 3;
	}
	
	
	
	public void StartDough(int width, int height) {
		meshWidth = width;
		meshHeight = height;
		
		// Grid resolution relative to 128 cells, e.g. width 64 gives 0.5. ApplyFingerMove
		// multiplies finger size by it.
		meshScale = width / 128f;

		meshWidthV = meshWidth + 1;
		meshHeightV = meshHeight + 1;

		rollingPinLength = meshWidth * rollingPinLengthFrac;
		rollingPinRadius = meshWidth * rollingPinRadiusFrac;
		icingThickness = meshWidth * icingThicknessFrac;
		// Unlike the grid-unit radius above, this one is in world units, taken from the manager's
		// sizeX.
		rollingPinWorldRadius = __doughManager.sizeX * rollingPinRadiusFrac;

		// Order matters: InitMesh recomputes meshHeight from the real vertex count, InitModifier
		// sizes its buffers from that, and InitDough writes into those buffers.
		InitMesh();
		InitModifier();
		InitDough(false, true);
	}
	void InitMesh() {
		mainMesh = GetComponent<MeshFilter>().mesh;
		mainMeshCollider = GetComponent<MeshCollider>();

		// Row count comes from the vertex count, e.g. 16641 vertices with meshWidth 128 gives
		// 16641 / 129 - 1 = 128. Integer division truncates, so a count that does not divide
		// evenly is only reported by the check below.
		meshHeight = mainMesh.vertexCount/(meshWidth + 1) - 1;
		meshHeightV = meshHeight + 1;
		
		if ((meshHeight + 1) * (meshWidth + 1) != mainMesh.vertexCount) {
			Debug.LogError("Wrong number of vertices: " + mainMesh.vertexCount + " when sides are : " + meshWidth + " x " + meshHeight);
		}	
		
		
		
		// The mesh data is copied into these arrays, so edits stay invisible until ApplyMesh,
		// UpdateUVs or UpdateCols writes them back.
		verts = mainMesh.vertices;
		uvs = mainMesh.uv;
		cols = mainMesh.colors32;

		
	}

  /// <summary>
  /// Sets every vertex colour to white and leaves alpha unchanged.
  /// </summary>
  public  void InitCols() {
	  for (int i = 0; i < meshWidthV * meshHeightV; i++) {
		  cols[i].r = 255;
		  cols[i].g = 255;
		  cols[i].b = 255;
		}
	}
	
	void InitModifier() {
		int numVertices = meshWidthV * meshHeightV;
		vel0 = new float[numVertices * 2];
		vel1 = new float[numVertices * 2];
		h0 = new float[numVertices];
		h1 = new float[numVertices];
	}
	
	/// <summary>
	/// Writes a tiny nonzero x velocity into each vertex at least two steps from every edge. With
	/// meshWidthV 5, only column 2 qualifies.
	/// </summary>
	public void TouchVelocity() {
		int i = 0;
		for (int y = 0; y < meshHeightV; y++) {
			for (int x = 0; x < meshWidthV; x++) {
				if (y > 1 && x > 1 && y < (meshHeightV - 2) && x < (meshWidthV - 2)) {
		            vel0[i * 2] = 0.00000001f;
				}
				i += 1;
			}
		}
	}
	
	// // // // // // // // // // // // // // 
	// FINGER  
	// // // // // // // // // // // // // // 
	public void ApplyFingerMove(Vector2 pos, Vector2 delta, float size, float strength, bool cut = false) {
		// A non-positive strength returns before doughPushingAmount or touchedDough change.
		if (strength <= 0)
			return;

      


		size *= meshScale;
		// Normalises to a 60 fps frame, e.g. at 30 fps deltaTime is about 0.033, which doubles the
		// strength.
		strength *= Time.deltaTime * 60;

		// Splits the drag into steps no longer than half the finger size. With size 4 and a delta
		// of length 10, that gives ceil(10 / 2) = 5 steps, each of length 2 and carrying strength
		// / 5.
		int count = Mathf.CeilToInt(delta.magnitude / (size * 0.5f));
		if (count < 1) {
			count = 1;
		}
		Vector2 dir = delta / count;
		float localStrength = strength / (count);
		for (int i = 0; i < count; i++) {
			SetFinger(pos + (dir * i), dir, size, localStrength, cut);
		}


		// When the total first crosses 1 and PlayerPushedSomeDough returns false, it is set to
		// -strength so the addition below leaves it at 0. For example, 0.9 with strength 0.2
		// becomes -0.2 and then 0.
		if (!cut 
			&& !__doughManager.bingDough 
			&& doughPushingAmount < 1 
			&& doughPushingAmount + strength >= 1 
			&& !ConversationManager.sInst.PlayerPushedSomeDough()) {
			doughPushingAmount = -strength;
		}

		doughPushingAmount += strength;
		__doughManager.touchedDough = true;

	}
	
	
	public float GetHeight(int x, int y) {
		if (x < 0 || y < 0 || x >= meshWidthV || y >= meshHeightV) {
			return 0;
		}
		return h0[(y * meshWidthV) + x];
	}
	public float GetHeight(Vector2 pos) {
		// The cast truncates toward zero, so a position such as -0.5 reads column 0 instead of
		// returning 0.
		int x = (int)pos.x;
		int y = (int)pos.y;
		return GetHeight(x, y);
	}
	
	void SetFinger(Vector2 currFingerPos, Vector2 velocity, float size, float strength, bool cut) {
		// Bounding box of the finger circle with a one-cell margin, e.g. pos.x 10.3 and size 2
		// give start column 7 and patchSize 6, covering columns 7 to 12.
		int x = (int)(currFingerPos.x - size) - 1;
		int y = (int)(currFingerPos.y - size) - 1;
		int patchSize = (int)((size * 2) + 2);


		//left, right cutting dir
		Vector2 vL = Vector2.zero, vR = Vector2.zero;
		if (cut) {
			// Velocities perpendicular to the finger path, to the left and right, so a cut pushes
			// dough sideways away from the path.
			vL = (Quaternion.Euler(0, 0, 90) * velocity) * strength;
			vR = (Quaternion.Euler(0, 0, -90) * velocity) * strength;
		}

		for (int j = y; j < y + patchSize; j++) {
			for (int i = x; i < x + patchSize; i++) {
				if (i < 0 || i >= meshWidthV || j < 0 || j >= meshHeightV)
					continue;

				Vector2 delta = new Vector2(currFingerPos.x - i, currFingerPos.y - j);
				float len = Global.LengthOfVector(delta.x, delta.y);
				// At the exact finger centre len is zero and dir is zero; it is only read when the
				// finger is not moving.
				Vector2 dir = len > 0 ? delta / len : Vector2.zero;
				if (len < size) {
					if (cut) {
						// The sign of the cross product's z tells which side of the finger path
						// this vertex lies on, and so which sideways push it gets.
						Vector3 cr = Vector3.Cross(new Vector3(velocity.x, velocity.y, 0), new Vector3(delta.x, delta.y, 0));
						float mag = (len / size);
						// Falloff reaches its floor of 0.001 at a quarter of the radius, e.g.
						// len/size 0.1 gives 1 - 0.4 = 0.6.
						mag = Mathf.Clamp(1 - (mag * 4), 0.001f, 1f);
		
						if (cr.z < 0) {

							// Cutting overwrites the vertex velocity instead of adding to it.
							vel0[(j * meshWidthV + i) * 2] = vL.x * mag;
							vel0[(j * meshWidthV + i) * 2 + 1] = vL.y * mag;
						} else {

							vel0[(j * meshWidthV + i) * 2] = vR.x * mag;
							vel0[(j * meshWidthV + i) * 2 + 1] = vR.y * mag;
						}

					} else {
						// in finger mode
						// dir = normalized direction particle to finger
						// velocity = finger velocity (not normalized)
						float mag = Mathf.Clamp01((size - len) * 1f / size);
		
						if (velocity.sqrMagnitude > 0) {
							vel0[(j * meshWidthV + i) * 2] = velocity.x * strength * mag;
							vel0[(j * meshWidthV + i) * 2 + 1] = velocity.y * strength * mag;
						} else {
							// Here velocity is zero, so this is -dir * strength * mag. dir points
							// from the vertex toward the finger, so a still finger pushes dough
							// outward.
							vel0[(j * meshWidthV + i) * 2] = -((dir.x - velocity.x) * strength) * mag;
							vel0[(j * meshWidthV + i) * 2 + 1] = -((dir.y - velocity.y) * strength) * mag;
						}
					}
				}
			}
		}
	}



	/// <summary>
	/// Uses the same direction smoothing as ApplyRollingPinMove, but scales by 60 and steps along
	/// the averaged direction. The first step overwrites velocities and later steps add to them.
	/// </summary>
	public void ApplyRollingPinMoveOld(Vector2 pos, Vector2 move, float strength, bool start, bool forceAction) {
		strength *= Time.deltaTime * 60;

		// A new stroke resets the ring. forceAction pre-fills it with move and sets numDrags so
		// the pin acts on this very call.
		if (start) {
			lastAvgIdx = 0;
			for (int i = 0; i < numAverages; i++) {
				if (forceAction) {
					rollDirs[i] = move;
				} else {
					rollDirs[i] = Vector2.zero;
				}
			}
			if (forceAction) {
				averageRollDirTotal = move * numAverages;
				numDrags = numAverages;
			} else {
				averageRollDirTotal = Vector2.zero;
				numDrags = 0;
			}
		}

		// Keeps the running sum by dropping the oldest sample and adding the newest. Moves
		// (1,0),(1,0),(0,1),(0,1) sum to (2,2) and average to (0.5,0.5).
		averageRollDirTotal -= rollDirs[lastAvgIdx];
		averageRollDirTotal += move;
		rollDirs[lastAvgIdx] = move;
		lastAvgIdx = (lastAvgIdx+1) % numAverages;

		numDrags++;

		if (numDrags >= numAverages) {
			Vector2 direction = averageRollDirTotal / numAverages;

			// Checked after the ring update, so zero-strength samples are still recorded in the
			// history.
			if (strength <= 0)
				return;
			if (direction.sqrMagnitude == 0)
				return;

			int count = Mathf.CeilToInt(direction.magnitude / (rollingPinRadius * 0.5f));
			if (count < 1) {
				count = 1;
			}
			Vector2 dir = direction / count;
			float localStrength = strength / (count);
			for (int i = 0; i < count; i++) {
				if (i == 0) {
					SetRollingPinOld(pos + (dir * i), dir, strength, false);
				} else {
					SetRollingPinOld(pos + (dir * i), dir, localStrength, true);
				}
			}

			// Notifies the conversation once, on the call where the rolling total crosses 3.
			if (!__doughManager.bingDough && doughRollingAmount < 3 && doughRollingAmount + strength >= 3) {
				ConversationManager.sInst.PlayerRolledSomeDough();
			}


			doughRollingAmount += strength;
			__doughManager.touchedDough = true;
		
		}

        
        
        
    }
	
	/// <summary>
	/// Scans every vertex and rotates it into the pin's frame. There, |v.y| is the distance along
	/// the roll direction and |v.x| the distance along the pin.
	/// </summary>
	void SetRollingPinOld(Vector2 pinPos, Vector2 direction, float strength, bool add) {
		Vector3 p = pinPos;
		if (strength == 0)
			return;

		// Maps the rolling direction onto +y, so the pin's length lies along x.
		Quaternion rot = Quaternion.FromToRotation(direction.normalized, Vector3.up);

		Vector2 dV = direction.normalized * strength;
        
        
        int i=0, j=0;
		for (int y = 0; y < meshHeightV; y++) {
			for (int x = 0; x < meshWidthV; x++) {
				Vector3 v = new Vector3(x, y);

				v = rot * (v - p);

				if (Mathf.Abs(v.y) < rollingPinRadius && Mathf.Abs(v.x) < rollingPinLength) {
					if (h0[i] > targetRollingThickness) {
						float str = dV.magnitude;
						// The push is capped so height stops at targetRollingThickness. Otherwise
						// thicker dough is pushed harder: h 0.02 with str 0.004 gives (0.016 * 2.5
						// + 1) * 0.004 = 0.00416.
						if (str > h0[i] - targetRollingThickness) {
							str = h0[i] - targetRollingThickness;
						} else {
							float scaleFactor = (h0[i] - str) * 2.5f;
							str *= (scaleFactor + 1);
						}

						// tapered at ends of ROLLER
						float vv = Mathf.Abs(v.x) * 1 / rollingPinLength;
						str *= Mathf.Clamp((1 - vv), 0, 1);


						Vector2 vel = dV.normalized * str;
						if (add) {
							vel0[j] += vel.x;
							vel0[j + 1] += vel.y;
						} else {
							vel0[j] = vel.x;
							vel0[j + 1] = vel.y;
						}
					}
				}
				i += 1;
				j += 2;
			}
		}
	}

	/// <summary>
	/// Zeroes meshWidthV * width consecutive heights starting at index (int)(meshHeightV * 0.37 *
	/// meshWidthV), then gives interior vertices a tiny velocity.
	/// </summary>
	public void ApplySpecialCut(int width) {
		Global.DebugLogWarning("BREAKING BINGS DOUGH");
		int src = (int)(meshHeightV * 0.37f * meshWidthV);
		for (int i = 0; i < meshWidthV * width; i ++) {
			h0[src + i] = 0;
		}
		TouchVelocity();
		__doughManager.touchedDough = true;
	}

	public void ApplyRollingPinMove(Vector2 pos, Vector2 move, float strength, bool start, bool forceAction) {
		// Scaled by 30 per 60 fps frame, half of what ApplyRollingPinMoveOld uses.
		strength *= Time.deltaTime * 30;

		if (start) {
			lastAvgIdx = 0;
			for (int i = 0; i < numAverages; i++) {
				if (forceAction) {
					rollDirs[i] = move;
				} else {
					rollDirs[i] = Vector2.zero;
				}
			}
			if (forceAction) {
				averageRollDirTotal = move * numAverages;
				numDrags = numAverages;
			} else {
				averageRollDirTotal = Vector2.zero;
				numDrags = 0;
			}
		}

		averageRollDirTotal -= rollDirs[lastAvgIdx];
		averageRollDirTotal += move;
		rollDirs[lastAvgIdx] = move;
		lastAvgIdx = (lastAvgIdx+1) % numAverages;

		numDrags++;

		if (numDrags >= numAverages) {
			Vector2 direction = averageRollDirTotal / numAverages;

			if (strength <= 0)
				return;
			if (direction.sqrMagnitude == 0)
				return;

			// The band covers twice the averaged move plus the pin radius, e.g. move length 1.5
			// with radius 2.56 (128 * 0.02) gives 5.56.
			float rollWidth = direction.magnitude * 2 + rollingPinRadius;
			SetRollingPin(pos, direction, rollWidth, strength);

			if (!__doughManager.bingDough && doughRollingAmount < 3 && doughRollingAmount + strength >= 3) {
				ConversationManager.sInst.PlayerRolledSomeDough();
			}

			doughRollingAmount += strength;
			__doughManager.touchedDough = true;
		}
	}
	

	void SetRollingPin(Vector2 pinPos, Vector2 direction, float rollWidth, float strength) {
		if (strength == 0)
			return;

		Vector3 p = pinPos;

		Quaternion rot = Quaternion.FromToRotation(direction.normalized, Vector3.up);

		Vector2 dirN = direction.normalized;
		Vector2 dV = dirN * strength;		

		pinPos += dirN * rollWidth;
		
		int i=0, j=0;
		for (int y = 0; y < meshHeightV; y++) {
			for (int x = 0; x < meshWidthV; x++) {
				Vector3 v = new Vector3(x, y);

				v = rot * (v - p);

				// Affects vertices within rollWidth on either side of the pin and within
				// rollingPinLength along it.
				if (Mathf.Abs(v.y) < rollWidth && Mathf.Abs(v.x) < rollingPinLength) {
					if (h0[i] > targetRollingThickness) {
						float str = dV.magnitude;
						if (str > h0[i] - targetRollingThickness) {
							str = h0[i] - targetRollingThickness;
						} else {
							float scaleFactor = (h0[i] - str) * 2.5f;
							str *= (scaleFactor + 1);
						}

						// tapered at ends of ROLLER
						float vv = Mathf.Abs(v.x) * 4 / rollingPinLength;
						str *= Mathf.Clamp((4 - vv), 0, 1);

						Vector2 vel = dirN * str;
						// Overwrites the vertex velocity, so overlapping strokes within a frame do
						// not add up.
						vel0[j] = vel.x;
						vel0[j + 1] = vel.y;
					}
				}
				i += 1;
				j += 2;
			}
		}

	}

	
	/// <summary>
	/// Returns true if any sub-step touched a vertex with height above zero. A tiny move that is
	/// not a stroke start does nothing.
	/// </summary>
	public bool ApplyIcingAction(Vector2 pos, Vector2 move, float strength, bool start) {
		bool overDough = false;

		if (strength <= 0)
			return false;

		if (move.sqrMagnitude <= 0.0001f && start == false)
			return false;

		if (start) {
			strength *= 6;
		}
		// Step count grows with move length over icing thickness, e.g. thickness 3.2 (128 * 0.025)
		// and a move of 1 give ceil(5) = 5 steps. Each step deposits the full strength.
		int count = Mathf.CeilToInt(move.magnitude * 16/ icingThickness);
		if (count < 1) {
			count = 1;
		}
		Vector2 dir = move / count;
		float localStrength = strength;
		for (int i = 0; i < count; i++) {
			if (SetIcing(pos + (dir * i), icingThickness, localStrength) ) {
				overDough = true;
			}
		}
		
		Global.DebugLog("Icing steps: " + count + "  at strength: " + localStrength);

		__doughManager.touchedIcing = true;


		return overDough;
	}
	/// <summary>
	/// Raises verts y inside the circle only where there is dough and the vertex is not too steep.
	/// Colour is blended over the whole circle.
	/// </summary>
	bool SetIcing(Vector2 currFingerPos, float size, float strength) {
		int x = (int)(currFingerPos.x - size) - 1;
		int y = (int)(currFingerPos.y - size) - 1;
		int patchSize = (int)((size * 2) + 2);


		bool foundDough = false;


		for (int j = y; j < y + patchSize; j++) {
			for (int i = x; i < x + patchSize; i++) {
				
				if (i < 0 || i >= meshWidthV || j < 0 || j >= meshHeightV)
					continue;
				
				Vector2 delta = new Vector2(currFingerPos.x - i, currFingerPos.y - j);
				float len = Global.LengthOfVector(delta.x, delta.y);
				float mag = len / size;

				if (mag < 1) {
					if (GetHeight(i, j) > 0) {
						foundDough = true;
						if (!IsSteepVert(i, j)) {

							// Cosine falloff: 1 at the centre, about 0.707 at half the radius, and
							// 0 at the edge.
							float currMag = Mathf.Cos((len * Mathf.PI * 0.5f) / size);
							Vector3 v = verts[j * meshWidthV + i];
							v.y += strength * currMag;
							verts[j * meshWidthV + i] = v;
						}
					}
					float setCount;
					// Colour blend weight by ring: 1 inside half the radius, 0.5 out to three
					// quarters, 0.2 beyond.
					if (mag < 0.5) {
						setCount = 1;
					} else if (mag < 0.75) {
						setCount = 0.5f;
					} else {
						setCount = 0.2f;
					}
					cols[j * meshWidthV + i] = Color32.Lerp(cols[j * meshWidthV + i], GameManager.sInst.icingColour, setCount);
				}
			}
		}
		return foundDough;

	}

	/// <summary>
	/// First compares this mesh's height with doughDMod's vertex at the same index. If the icing
	/// layer is thinner than icingThickness * 0.002, the vertex is never steep. Otherwise it is
	/// steep if it stands above any in-grid neighbour by more than maxIcingSteepness.
	/// </summary>
	public bool IsSteepVert(int vx, int vy) {
		int src;
		src = vy * meshWidthV + vx;

		if (verts[src].y - __doughManager.doughDMod.verts[src].y < (icingThickness * 0.002f)) {
			return false;
		}
		if (vx > 0) {
			if (VertTooSteep(src - 1, 1))
				return true;
		}
		if (vx < (meshWidthV - 1)) {
			if (VertTooSteep(src + 1, -1))
				return true;
		}
		if (vy > 0) {
			if (VertTooSteep(src - meshWidthV, meshWidthV))
				return true;
		}
		if (vy < (meshHeightV - 1)) {
			if (VertTooSteep(src + meshWidthV, -meshWidthV))
				return true;
		}
		
		return false;
	}
	/// <summary>
	/// True when vertex v0 + vD is higher than v0 by more than maxIcingSteepness. Callers pass a
	/// neighbour as v0 and the step back to the centre vertex as vD.
	/// </summary>
	bool VertTooSteep(int v0, int vD) {
		return (verts[v0 + vD].y - verts[v0].y > maxIcingSteepness);
	}
	
	public void NextCalcMode() {
		calcMode += 1;
		// Cycles through 0, 1, 2 and 3.
		calcMode %= 4; // total 0, 1, 2, 3
	}

	/// <summary>
	/// The mound is centred at half the width and 35% of the height. Its height profile is sqrt(r²
	/// - d²) times the amount, plus up to 0.0009 of random noise; at the centre with r = 16, that
	/// is 16 * 0.004 = 0.064 before noise.
	/// </summary>
	public void InitDough(bool add, bool reset) {
		float doughRadius = meshHeight * doughAddSize;

		int verticesCount = mainMesh.vertexCount;

		int i=0;
		for (int y = 0; y <= meshHeight; y++) {
		for (int x = 0; x <= meshWidth; x++) {
				Vector2 p;
				p = new Vector2(x - (meshWidth * 0.5f), y - (meshHeight * 0.35f));

				if (reset) {
					// With reset the heights start from zero; otherwise a new mound is added onto
					// the existing dough.
					h0[i] = 0;
				}

				if (add && doughRadius > p.magnitude) {
					// not real maths, there shouldn't be a sqrt operation
					float _h = Mathf.Sqrt(doughRadius * doughRadius - (p.magnitude * p.magnitude)) * (add ? doughAddAmount : doughInitAmount);
					h0[i] += _h;
					h0[i] += Random.Range(0f, 0.0009f); 

				}

				// i and i + vertexCount together cover every slot of the 2 * vertexCount velocity
				// arrays.
				vel0[i] = 0;
				vel0[i + verticesCount] = 0;

				vel1[i] = 0;
				vel1[i + verticesCount] = 0;

				i += 1;
			}
		}

		if (reset) {
			doughPushingAmount = 0; // rolling amount should be reset in manager

		}

		__doughManager.touchedDough = true;
		__doughManager.touchedIcing = true;

	}

	/// <summary>
	/// Builds three cone-shaped mounds, each at its peak height in the centre and falling linearly
	/// to zero at its radius. Only the first pass clears h0. With cutting they sit at 40, 50 and
	/// 60% of the width with fixed size; otherwise they are random, and the first is centred
	/// horizontally near the bottom.
	/// </summary>
	public void SpecialDoughInit(bool cutting) {
		Global.DebugLog("***SPECIAL DOUGH INIT");

		int verticesCount = mainMesh.vertexCount;
		for (int ii = 0; ii < 3; ii ++) {

			int i = 0;
			float hHeight = Random.Range(0.002f, 0.006f);
			float doughRadius = Random.Range( (float)meshHeight * 0.3f, (float)meshHeight * 0.4f);
			float cenX = Random.Range((float) meshWidth * 0.3f, (float) meshWidth * 0.7f);
			float cenY = Random.Range(doughRadius * 0.5f, ((float)meshHeight - (doughRadius * 1.3f)) );
			if ( cutting ) {
				hHeight = 0.004f;
				doughRadius = ((float)meshHeight * 0.4f);
				cenX = (float)meshWidth * (0.4f + ii * 0.1f);
				cenY = Random.Range((float)meshHeight * 0.4f, (float)meshHeight * 0.6f);
			} else if (ii == 0) {
				cenX = (float)meshWidth * 0.5f;
				cenY = doughRadius * 1.5f;
			}
			for (int y = 0; y <= meshHeight; y++) {
				for (int x = 0; x <= meshWidth; x++) {
					Vector2 p;
					p = new Vector2(x - cenX, y - cenY);

					if (ii == 0) {
						h0[i] = 0;
					}

					float magP = Global.Magnitude(p);

					if (doughRadius > magP) {
						float _h = (doughRadius - magP) * hHeight / doughRadius;
						h0[i] += _h;
					}

					vel0[i] = 0;
					vel0[i + verticesCount] = 0;

					vel1[i] = 0;
					vel1[i + verticesCount] = 0;

					i += 1;
				}
			}
		}
		doughPushingAmount = 0;

		// process once so we don't get a jump
		__doughManager.ProcessDough(false);
	}
	
	// forward is swapped every frame
	public void ProcessDoughMovement( int processMode) {
		// With plugin false, processing always goes through DoughModifierFn.ProcessDough.
		bool plugin = false;
		forwardPass = !forwardPass;

		int velIterations = 1;
		// The cutter tool gets cutterVelIterations velocity iterations; every other tool gets one.
		if (ToolManager.sInst.currentTool == GameManager.eFingerTool.EFA_CUT) {
			velIterations = cutterVelIterations;
		}
		for (int i = 0; i < 1; i++) {
			if (plugin) {
				if (Application.platform == RuntimePlatform.Android) {
					PluginProcessDough(ref vel0, ref vel1, ref h0, ref h1, ref verts);
				}
			} else {
				unsafe {
					// Pins verts so the routine can write through a pointer to the first x. The
					// Vector3 array is read as consecutive x,y,z floats.
					fixed (float *v = &verts[0].x) {
						DoughModifierFn.ProcessDough(processMode, meshHeight, meshWidth, 
							iterations, 
							velIterations, 
							smoothMode,
							ref vel0, 
							ref vel1, 
				
							ref h0, 
							ref h1, 

							v,
							__doughManager.isCookie,
							forwardPass,
				
							ref mass);
					}
				}
			}
			// The outputs in h1 and vel1 become current; the old arrays are reused as the next
			// call's output buffers.
			float[] temp = h0;
			h0 = h1;
			h1 = temp;

			temp = vel0;
			vel0 = vel1;
			vel1 = temp;
		}
		
		// Clears the new current velocities so input from this frame does not carry into the next
		// one.
		for (int i = 0, numVert = (meshWidth + 1) * (meshHeight + 1) * 2; i < numVert; i++) {
			vel0[i] = 0.0f;
		}
	}

	[DllImport("native", EntryPoint = "ProcessDoughMovement")]
	private static extern unsafe void ProcessDoughMovement(int meshHeight, int meshWidth, int iterations, int smoothing, float* vel, float* h0, float* h1);

	
	private void PluginProcessDough(ref float[] pvel0, ref float[] pvel1, ref float[] ph0, ref float[] ph1, ref Vector3[] pVerts) {
		if (Application.platform == RuntimePlatform.Android) {
		}
	}

	/// <summary>
	/// Icing uses a smaller offset than plain dough, so at the same height it samples a lower uv.y.
	/// </summary>
	public void UpdateUVs( bool icing) {
		for (int i = 0, numVert = meshHeightV * meshWidthV; i < numVert; i++) {
			if (icing) {
				uvs[i].y = Mathf.Clamp01(verts[i].y * heightUVScale + 0.5f + heightUVOffsetIcing);
			} else {
				uvs[i].y = Mathf.Clamp01(verts[i].y * heightUVScale + 0.5f + heightUVOffset);
			}
		}

		Global.DebugLog("Updated UV's on dough[" + gameObject.name + "]: " + uvs.Length );
		
		mainMesh.uv = uvs;
	}
	public void UpdateCols() {
		mainMesh.colors32 = cols;
	}
	/// <summary>
	/// The collider is rebuilt only for cookies when updateCollider is set. Clearing the flag
	/// limits this to one rebuild per request.
	/// </summary>
	public void ApplyMesh() {
		mainMesh.vertices = verts;
		mainMesh.RecalculateNormals();
			
		if ( __doughManager.isCookie && mainMeshCollider && updateCollider) {
			Global.DebugLogWarning("Applying a new MeshCollider: " + name);
			mainMeshCollider.sharedMesh = null;
			mainMeshCollider.sharedMesh = mainMesh;
			updateCollider = false;
		}
	}

	/// <summary>
	/// Nearest-cell lookup that returns 0 outside the grid.
	/// </summary>
	public float GetHeight(float x, float y) {
		if (x < 0 || x >= meshWidthV || y < 0 || y >= meshHeightV)
			return 0;

		return GetHeightApprox(x, y, ref h0, meshWidthV, meshHeightV);
	}
	
	/// <summary>
	/// Floors the position and steps the last column or row back by one, so x = width - 1 reads
	/// column width - 2.
	/// </summary>
	public static float GetHeightApprox(float x, float y, ref float[] heights, int width, int height) {
		int xx = Mathf.FloorToInt(x);
		int yy = Mathf.FloorToInt(y);
		
		
		if (xx == width - 1) {
			xx -= 1;
		}
		if (yy == height - 1) {
			yy -= 1;
		}
		
		return heights[width * yy + xx];
		
		
	}
	/// <summary>
	/// Bilinear interpolation, e.g. x 2.25 on row 0 gives 0.75 * h[2] + 0.25 * h[3]. On the last
	/// column or row it steps back one cell with weight 1, so the edge value itself is returned.
	/// </summary>
	public static float GetHeight(float x, float y, ref float[] heights, int width, int height) {
		int xx = Mathf.FloorToInt(x);
		int yy = Mathf.FloorToInt(y);

		
		float xT = x - xx;
		float yT = y - yy;

		if (xx == width-1) {
			xx--;
			xT = 1;
		}
		if (yy == height-1) {
			yy--;
			yT = 1;
		}


		float val1, val2, val3, val4;
		
		val1 = heights[width * yy + xx];
		val2 = heights[width * yy + xx + 1];
		val3 = heights[width * (yy + 1) + xx];
		val4 = heights[width * (yy + 1) + xx + 1];

		float masterValX1, masterValX2;
		masterValX1 = val1 * (1 - xT) + val2 * xT;
		masterValX2 = val3 * (1 - xT) + val4 * xT;
		
		return masterValX1 * (1 - yT) + masterValX2 * yT;
	}

	
	// slow, but only while debugging
	public string GetPointInfo(Vector3 point) {
		// A linear scan for the vertex nearest the point in local space; -1 means none found yet,
		// so the first vertex always sets the starting distance.
		int currPoint = -1;
		float dist = 0;

		Vector3 newPoint = transform.InverseTransformPoint(point);

		for (int i = 0; i < verts.Length; i++) {
			if (currPoint != -1) {
				if (!((verts[i] - newPoint).sqrMagnitude < dist)) {
					continue;
				}
			}
			currPoint = i;
			dist = (verts[i] - newPoint).sqrMagnitude;
		}
		if (currPoint >= 0) {
			// Converts the flat vertex index back to grid x and y.
			int x = currPoint % (meshWidth + 1);
			int y = currPoint / (meshWidth + 1);
			return "X: " + x + "  Y: " + y + "\n" +
					" H0: " + h0[currPoint] + "  H1: " + h1[currPoint] + "\n" +
					"Vel0: " + vel0[currPoint * 2] + " , " + vel0[currPoint * 2 + 1];
		} else {
			return string.Empty;
		}
	}

	/// <summary>
	/// Only logs while in contact with an object tagged BingHand.
	/// </summary>
	private void OnCollisionStay(Collision colInfo){
		if (colInfo.collider.gameObject.CompareTag("BingHand")) {
			Global.DebugLog("&&&&&&&   &&&&&&----&&&&&   Hit");
		}
	}
}
