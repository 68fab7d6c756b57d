/*
 * Builds and drives a deformable dough plane for a Unity scene, with an icing plane just under it
 * when isCookie is set. CreateDough generates the meshes at a grid size scaled from the base size,
 * attaches DoughModifier components and sets their tuning, and raises createDoughInitialised last.
 * StartSub waits on that flag, then on the cutter's cookie setup, before wiring the finger-drag
 * input. Update reprocesses dough or icing only when the touched flags are set and creation has
 * finished, then clears the flags. Helpers map grid coordinates to local and world space, and a
 * debug GUI exposes tuning and a test finger.
 */
using System.Collections;
using UnityEngine;

public class DoughManager : MonoBehaviour
{
	public GameObject __doughMesh;

	public GameObject __icingMesh;
	public FingerDrag fingerDrag;
	
	public DoughModifier doughDMod;

	public DoughModifier icingDMod;

	public DoughCutter dc;

	public bool createDoughOnStartup = false;
	public bool doughSmooth = true;

	/// <summary>
	/// When true, CreateDough also builds the icing plane and adds mesh colliders, and the icing
	/// paths in Reset, UpdateUVs and ProcessIcing run.
	/// </summary>
	public bool isCookie = true;

	public bool bingDough = false;

	public static int icingScale = 1;

	public int totalNumShook = 0;
	public int totalNumSprinklesShook = 0;

	/// <summary>
	/// Awake fills all 13 slots; Reset indexes Shaker.sInst.sprinkles by this array's length, so
	/// that array must be at least as long.
	/// </summary>
	public PoolManager[] sprinkles = new PoolManager[13];

	public float icingOffset = -0.0015f;

	/// <summary>
	/// Grid resolution is the base size times GameManager's framerateSizeScale, floored, so
	/// baseWidth 100 at scale 0.75 gives width 75; sizeX and sizeY are the plane's extent in local
	/// units.
	/// </summary>
	public int baseWidth,  baseHeight;
	public int width, height;
	public float sizeX, sizeY;
	public Material doughMat;
	public Material icingMat;

	private bool autoFinger = false;
	private bool usePlugin;
	private int count = 0;
	private float fingerStartY;
	private float brown = 0f;

	public Vector2 fingerPos;
	public Vector2 fingerDir;
	private float fingerTime;
	private float fingerRadius = 14;
	private float fingerStrength = 0.01f;
	public float dent = 2000;

	public bool touchedDough = false, touchedIcing = false;
	public bool firstIcingProcess = false;

	void Awake()
	{
		// Awake runs before Start, so the pools exist before any Reset can move sprinkles into
		// them.
		for (int i = 0; i < sprinkles.Length; i++)
		{
			sprinkles[i] = new PoolManager(null, gameObject);
		}
	}

	public bool createDoughInitialised = false;
	public bool startInitialised = false;
	void Start()
	{
		StartCoroutine(StartSub());

	}

	public IEnumerator StartSub()
	{
		startInitialised = false;

		dc = GetComponent<DoughCutter>();

		if (createDoughOnStartup)
			StartCoroutine(CreateDough());

		// Waits for CreateDough to finish, whether started here or by another caller; if it never
		// runs, StartSub never completes.
		while (!createDoughInitialised)
		{
			yield return null;
		}

		if (dc)
		{
			StartCoroutine(dc.InitCookies());

			while (!dc.cookiesInitialisedDC)
			{
				yield return null;
			}

		}

		if(fingerDrag)
		{
			fingerDrag.dough = doughDMod;

			fingerDrag.Init();
		}
		
		startInitialised = true;
	}

	/// <summary>
	/// Icing is reinitialised, run through a full movement pass and given fresh UVs and colours,
	/// and its flags are cleared so Update does not process it again.
	/// </summary>
	public void Reset()
	{
		if (GetComponent<DoughCutter>())
			GetComponent<DoughCutter>().Reset();

		if (isCookie)
		{
			icingDMod.InitDough(false, true);
			icingDMod.InitCols();

			ProcessIcing(true);
			UpdateUVs(true);
			UpdateIcingCols();
			firstIcingProcess = false;
			touchedIcing = false;
			totalNumShook = 0;
			totalNumSprinklesShook = 0;

			for (int i = 0; i < sprinkles.Length; ++i)
				Shaker.sInst.sprinkles[i].MoveListToPool(sprinkles[i]);
		}

		doughDMod.InitDough(false, true);
	}

	public void Update()
	{
		if (autoFinger)
		{
			ApplyTestFinger();
		}

		// While the camera moves or the HUD transitions, touchedDough stays set, so processing
		// runs on the first frame after both stop.
		if (touchedDough && createDoughInitialised && !CameraSystem.sInst.IsCameraMoving() && !ToolHUDManager.sInst.IsTransitioning())
		{
			ProcessDough(false);

			touchedDough = false;
		}
		if (touchedIcing && createDoughInitialised)
		{
			// Only the first icing pass after creation runs the movement step and rebuilds UVs;
			// later touches just reapply the mesh and colours.
			ProcessIcing(firstIcingProcess);
			if (firstIcingProcess)
				UpdateUVs(true);
			UpdateIcingCols();

			firstIcingProcess = false;
			touchedIcing = false;
		}
	}

	/// <summary>
	/// Only the dough collider's state is compared, so the icing collider is changed only alongside
	/// it; the dough mesh must already exist.
	/// </summary>
	public void SetCollision(bool set)
	{
		if (__doughMesh.collider.enabled != set)
		{
			__doughMesh.collider.enabled = set;

			if (__icingMesh)
			{
				__icingMesh.collider.enabled = set;
			}
		}
	}

	/// <summary>
	/// Each yield spreads the setup over frames. Icing is started before the dough, and
	/// createDoughInitialised is raised only after collision is on and the finger is reset.
	/// </summary>
	public IEnumerator CreateDough()
	{
		createDoughInitialised = false;

		width = Mathf.FloorToInt(baseWidth * GameManager.sInst.framerateSizeScale);
		height = Mathf.FloorToInt(baseHeight * GameManager.sInst.framerateSizeScale);

		__doughMesh = CreatePlaneObject.sInst.CreatePlane(true, CreatePlaneObject.AnchorPoint.Center, sizeX, sizeY, width, height, CreatePlaneObject.Orientation.Horizontal, !isCookie);

		yield return null;

		__doughMesh.transform.SetParent(transform, false);

		
		__doughMesh.renderer.material = doughMat;

		__doughMesh.name = "Dough";

		__doughMesh.tag = gameObject.tag;
		__doughMesh.layer = gameObject.layer;

		doughDMod = __doughMesh.AddComponent<DoughModifier>();

		yield return null;

		if (isCookie)
		{
			__doughMesh.AddComponent<MeshCollider>();
		}

		doughDMod.__doughManager = this;
		doughDMod.smoothMode = 4;

		if (bingDough)
			doughDMod.doughAddSize = doughDMod.doughAddSizeBing;
		else
			doughDMod.doughAddSize = doughDMod.doughAddSizePlayer;

		// The component was just added, so this multiplies its starting amount once per created
		// mesh.
		if (bingDough)
			doughDMod.doughInitAmount *= 5;

		doughDMod.iterations = bingDough ? 0 : 1;

		if (dc)
			dc.dMod = doughDMod;

		if (isCookie)
		{
			__icingMesh = CreatePlaneObject.sInst.CreatePlane(true, CreatePlaneObject.AnchorPoint.Center, sizeX, sizeY, width, height, CreatePlaneObject.Orientation.Horizontal, !isCookie);

			yield return null;

			__icingMesh.transform.SetParent(transform, false);

			// With the default offset the icing sits 0.0015 units below the dough's plane.
			__icingMesh.transform.localPosition = new Vector3(0, icingOffset, 0);
			
			__icingMesh.renderer.material = icingMat;

			__icingMesh.name = "Icing";

			__icingMesh.tag = gameObject.tag;
			__icingMesh.layer = gameObject.layer;

			icingDMod = __icingMesh.AddComponent<DoughModifier>();

			yield return null;

			if (isCookie)
			{
				__icingMesh.AddComponent<MeshCollider>();
			}

			icingDMod.__doughManager = this;
			icingDMod.isIcing = true;

			icingDMod.smoothMode = 4;

			firstIcingProcess = true;

			// icingScale is static, so every manager shares the same icing resolution multiplier.
			icingDMod.StartDough(width * icingScale, height * icingScale);

			yield return null;
		}

		doughDMod.StartDough(width, height);

		yield return null;
		
		doughDMod.enabled = true;

		SetCollision(true);

		yield return null;

		ResetFinger();

		createDoughInitialised = true;
	}

	public void UpdateUVs(bool icingOnly)
	{
		if (!icingOnly)
			doughDMod.UpdateUVs(false);

		if (isCookie)
			icingDMod.UpdateUVs(true);
	}

	public void UpdateIcingCols()
	{
		if (isCookie)
		{
			icingDMod.UpdateCols();
		}
	}

	public void ProcessDough(bool cookieCopy)
	{
		// Passes 6 for a cookie copy, otherwise 5, with bit 2 added when smoothing is on:
		// doughSmooth true gives 5|2 = 7.
		doughDMod.ProcessDoughMovement(cookieCopy ? 6 : (5 | (doughSmooth ? 2 : 0)));
		doughDMod.ApplyMesh();
	}

	public  void ProcessIcing(bool init)
	{
		if (isCookie)
		{
			if (init)
			{
				icingDMod.ProcessDoughMovement(6);
			}
			icingDMod.ApplyMesh();
		}
	}

	public void AddDough(bool add, bool reset)
	{
		doughDMod.InitDough(add, reset);
	}
	
	void OnGUI()
	{
		if (!DebugMenu.MenuSetup(2)) return;

		if (fingerDrag == null) return;
		
		Global.OnGUIScale();

		if (GUILayout.Button("RESET DOUGH"))
		{
			doughDMod.InitDough(true, true);
		}
		if (GUILayout.Button("ADD DOUGH"))
		{
			doughDMod.InitDough(true, false);
		}

		if (!Global.demoBuild)
		{
			// Reads the two vel1 entries at the grid's middle index; width 80 and height 60 give
			// 80*30 + 40 = 2440 and 2441.
			GUILayout.Button("VEL MIDDLE: " + doughDMod.vel1[(int)((width)*(height * 0.5f) + width * 0.5f)] + ", " + doughDMod.vel1[(int)((width) * (height * 0.5f) + width * 0.5f + 1)]);

			if (GUILayout.Button("PROCESS"))
			{
				this.ProcessDough(false);
			}

			if (GUILayout.Button("Auto: " + autoFinger + ""))
			{
				autoFinger = !autoFinger;
			}

			if (GUILayout.Button("Iterations: " + doughDMod.iterations))
			{
				// Button presses cycle iterations through 0 to 9 and smoothMode through 0 to 4.
				doughDMod.iterations = (doughDMod.iterations + 1) % 10;
			}

			if (GUILayout.Button("SmoothMode: " + doughDMod.smoothMode))
			{
				doughDMod.smoothMode = (doughDMod.smoothMode + 1) % 5;
				GameManager.sInst.touchedDough = true;
			}

			GUILayout.Button("Mass: " + doughDMod.mass);
		}
		brown = GUILayout.HorizontalSlider(brown, 0, 1);

		if (GUILayout.Button("COLOUR COOKIE"))
		{
			GameManager.sInst.playerDough.GetComponent<DoughCutter>().SetBrowning(brown);
		}

		if (GUILayout.Button("Bing Cookie Reset"))
		{
			BingCookieManager.sInst.Reset();
		}

		Global.OnGUIScaleEnd();

	}

	private void ResetFinger()
	{
		fingerTime = 0;
		// Radius is 15% of the grid width and the finger sits at the centre with zero direction,
		// so the test finger does not travel.
		fingerRadius = width * 0.15f;
		fingerPos = new Vector2(width/2, height / 2);
		fingerDir = Vector2.zero;
	}

	private void ResetFingerOld()
	{
		count = 0;
		fingerStartY = Random.Range(-5, -60);
	}

	private void ApplyTestFinger()
	{
		SetTestFinger();

		doughDMod.ProcessDoughMovement(7); 

		doughDMod.ApplyMesh();
	}

	private void SetTestFinger()
	{
		// Time advances 0.1 per call, so the finger resets after 11 calls.
		fingerTime += 0.1f;
		if (fingerTime > 1)
		{
			ResetFinger();
		}
		Vector2 fp = fingerPos + fingerDir * fingerTime;
		// The scan box starts one cell before the radius and spans 2R+3 cells: R 12 at x 40 gives
		// ix 27 and 27 columns.
		int ix = (int)(fp.x - fingerRadius) - 1;
		int iy = (int)(fp.y - fingerRadius) - 1;
		int mS = (int)(fingerRadius * 2 + 3);

		for (int y = iy; y < iy + mS; y++)
		{
			for (int x = ix; x < ix + mS; x++)
			{
				// Heights and velocities use a (width+1)-wide vertex grid, with vel0 holding x and
				// y interleaved at index*2; cells with no dough are skipped.
				if (x < 0 || x > width || y < 0 || y > height ||doughDMod.h0[y * (width + 1) + x] <= 0)
					continue;

				Vector2 p = new Vector2(fp.x - x, fp.y - y);
				float r = Global.LengthOfVector(p.x, p.y);
				// At the finger centre r is zero; the normal is then zero, so the push there is zero.
				Vector2 n = r > 0 ? p / r : Vector2.zero;


				if (r < fingerRadius)
				{
					// s falls from π/2 at the centre to 0 at the rim; at r = R/2 it is π/4, and
					// the negated normal pushes each cell away from the finger centre.
					float s = ((fingerRadius - r) * Mathf.PI / 2) / (fingerRadius);
					
					doughDMod.vel0[(y * (width + 1) + x) * 2] = -(n.x * fingerStrength) * s;
					doughDMod.vel0[(y * (width + 1) + x) * 2 + 1] = -(n.y * fingerStrength) * s;
				}
			}
		}
	}

	public Vector3 DoughPosToLocal(Vector2 doughPos, float y)
	{
		// Centres the grid on the local origin and maps grid y to local z; width 80 and sizeX 0.4
		// put x 60 at (60-40)*0.4/80 = 0.1.
		Vector3 v = new Vector3((doughPos.x - width * 0.5f) * sizeX / width, y, (doughPos.y - height * 0.5f) * sizeY / height );

		return v;
	}

	public Vector3 DoughPosToWorld(Vector2 doughPos, float y)
	{
		// Only the transform's position is added; its rotation and scale are not applied.
		Vector3 v = DoughPosToLocal(doughPos, y) + transform.position;

		return v;
	}

	public float DoughHeight(Vector2 pos)
	{
		// Truncates pos; a point off the grid reads 0.
		return doughDMod.GetHeight((int)pos.x, (int)pos.y);
	}
}
