/*
 * Cuts cookie shapes out of a rolled dough height grid using alpha masks read from textures, and
 * fills two cookie objects with the cut heights. ReadCutters turns each mask into a byte array and
 * raises a ready flag, which ResetSub waits on before it re-parents the cookies that InitCookies
 * built. A cut runs in order: CutCookie checks thickness and coverage through TestCutterCut and
 * starts a removal, then TakeCookieOut copies the masked heights into the next cookie and clears
 * them from the dough. SetBrowning tints the cookie materials from two curves.
 */
using UnityEngine;
using System.Collections;

public partial class DoughCutter : MonoBehaviour
{
    public const int MAX_COOKIES = 2;

    private const float cookieColourWidth = 0.01f;
    /// <summary>
    /// TestCutterCut sets bit 1 of its result when the highest covered cell reaches this height.
    /// </summary>
    public const float maxCookieThickness = 0.03f;
    public const float cookieCutRatioRequired = 0.5f;

    public Texture2D[] cutters;
    public int currentCutter = 0;
    public Vector2 currentCutterPos = Vector2.zero;
    public int baseCutterScale = 16;
    /// <summary>
    /// Side length, in dough cells, of the square a cutter covers; Start floors baseCutterScale
    /// times the framerate size scale, so 16 × 0.75 gives 12.
    /// </summary>
    public int cutterScale = 16;
    public Material cookieMaterial;
    /// <summary>
    /// Side length of a mask in pixels, taken as the square root of the first mask's pixel count,
    /// so every mask is read as square and the same size as the first.
    /// </summary>
    public int __width;

    [HideInInspector]
    public GameObject[] cookies;
    public GameObject[] cookieTrayTargets;
    public GameObject[] coolingRackTargets;

    
    public GameObject[] flopsTrayTargets;
    public GameObject[] flopsCoolingRackTargets;

    public int playerCookieCount = 0;
    public AnimationCurve cookieColour;
    public AnimationCurve cookieBurnt;

    private DoughManager dMgr;

    public DoughModifier dMod;

    private Vector3[] cutterOffsets;

    public bool cookiesInitialisedDC = false;

	/// <summary>
	/// Samples per dough cell; at 1 the step is 1.0 and the cut loops walk whole cells.
	/// </summary>
	private int cutScaler = 1;

	void Awake()
	{
		cookies = new GameObject[2];
		dMgr = GetComponent<DoughManager>();
	}

	/// <summary>
	/// One row-major byte array per cutter, read by IsInCutter at newy * __width + newx.
	/// </summary>
	public byte[][] cutterData;

	void Start()
	{
		this.cutterScale = Mathf.FloorToInt(this.baseCutterScale * GameManager.sInst.framerateSizeScale);
		StartCoroutine(ReadCutters());

		// Offsets are indexed by the same cutter number as the masks and shift the cut square in
		// TestCutterCut and GetAndCutCutter.
		cutterOffsets = new Vector3[ToolManager.sInst.cutters.Length];
		for (int i = 0; i < ToolManager.sInst.cutters.Length; i++)
		{
			cutterOffsets[i] = ToolManager.sInst.cutters[i].GetComponent<CookieCutter>().offset;
		}
	}

	public void Reset()
	{
		currentCutter = 0;
		playerCookieCount = 0;

		StartCoroutine(ResetSub());
	}

	IEnumerator ResetSub()
	{
		// The extra frames after the flag let the cookie objects settle before they are moved.
		while (!GameManager.sInst.cutterInitialised)
			yield return null;

		yield return null;

		// Expects InitCookies to have filled both slots.
		for (int i = 0; i < 2; ++i)
		{
			cookies[i].GetComponent<ObjectTracker>().SetFakeParent(cookieTrayTargets[i], true);
			cookies[i].GetComponent<DoughManager>().Reset();
			cookies[i].SetActive(false);

			yield return null;
		}

		yield return null;

		GameManager.sInst.cookiesInitialised = true;
	}

	IEnumerator ReadCutters()
	{
		// One byte a pixel, the mask's alpha as coverage.
		cutterData = new byte[cutters.Length][];
		for (int i = 0; i < cutters.Length; i++)
		{
			Color32[] pixels = cutters[i].GetPixels32();
			cutterData[i] = new byte[pixels.Length];
			for (int p = 0; p < pixels.Length; p++)
				cutterData[i][p] = pixels[p].a;
		}

		__width = (int)Mathf.Sqrt(cutterData[0].Length);

		GameManager.sInst.cutterInitialised = true;

		yield return null;
	}

	public IEnumerator InitCookies()
	{
		cookiesInitialisedDC = false;

		for (int i = 0; i < 2; i++)
		{
			GameObject cookie = new GameObject();

			DoughManager newDMgr = cookie.AddComponent<DoughManager>();

			ObjectTracker objTracker = cookie.AddComponent<ObjectTracker>();

			while (newDMgr.startInitialised)
			{
				yield return null;
			}

			Rigidbody rb = cookie.AddComponent<Rigidbody>();
			rb.useGravity = false;
			rb.isKinematic = true;

			yield return null;

			objTracker.SetFakeParent(cookieTrayTargets[i], true);
			cookies[i] = cookie;
			cookie.transform.position = cookieTrayTargets[i].transform.position;
			cookie.name = "Cookie_" + i;
			cookie.layer = this.gameObject.layer;
			cookie.tag = this.gameObject.tag;

			// With cutterScale 16 the cookie grid base becomes 15.
			newDMgr.baseWidth = Mathf.FloorToInt(cutterScale*cutScaler - 1);
			newDMgr.baseHeight = Mathf.FloorToInt(cutterScale*cutScaler - 1);

			// Keeps the cookie's world size in the same proportion to the dough as its cell count.
			newDMgr.sizeX = dMgr.sizeX * cutterScale / dMgr.width;
			newDMgr.sizeY = dMgr.sizeY * cutterScale / dMgr.height;

			newDMgr.doughMat = cookieMaterial;

			newDMgr.icingMat = this.dMgr.icingMat;

			StartCoroutine(newDMgr.CreateDough());

			while (!newDMgr.createDoughInitialised)
			{
				yield return null;
			}

			cookie.SetActive(false);

			yield return null;

			while (!newDMgr.createDoughInitialised)
			{
				yield return null;
			}
		}

		// Fresh cookies start with the unbaked end of both curves.
		SetBrowning(0f);
		cookiesInitialisedDC = true;
	}

	public bool CutCookie(int cutter, Vector2 pos)
	{
		currentCutter = cutter;
		currentCutterPos = pos;

		// Bit 1 means too thick and bit 2 means too little coverage; a 3 carries both and takes
		// the second branch.
		int code = TestCutterCut(currentCutter, currentCutterPos);

		if (code == 1)
		{
			Global.DebugLog("NO CUT: Too thick");
			VoiceData.sInst.PlayFlopVoices(new string[] { "fLSThick2", "fLSTooThick1" });
			GameManager.sInst.Action_BingButton();
			return false;
		}
		else if (code == 2 || code == 3)
		{
			Global.DebugLog("NO CUT: Not enough cut and/or too thick");
			VoiceData.sInst.PlayFlopVoices(new string[] { "Flop/Cutting/7.Mmm.HaveAnotherTry", "Flop/Cutting/8.IThinkWeNeedABitMore" });
			return false;
		}

		ToolHUDManager.sInst.HideMenu();

		Global.DebugLog("Cut cookie");
		GameManager.sInst.StartCookieCutRemoval(
			GameManager.sInst.activeDough.DoughPosToWorld(pos, 0),
			cookieTrayTargets[playerCookieCount].transform.position);

		return true;
	}

	public void TakeCookieOut()
	{
		if (playerCookieCount >= 2)
		{
			Global.DebugLogWarning("Too many cookies cut");
			return;
		}

		// Post-increment takes the current slot and advances, which is why ShowCurrentCookie reads
		// playerCookieCount - 1.
		DoughManager dm = cookies[playerCookieCount++].GetComponent<DoughManager>();

		dm.gameObject.SetActive(false);

		// The cookie's own height arrays receive the cut shape while the rolled dough loses it.
		GetAndCutCutter(currentCutter, currentCutterPos, ref dm.doughDMod.h0, ref dm.icingDMod.h0);

		dm.doughDMod.updateCollider = true;
		dm.icingDMod.updateCollider = true;

		dm.doughDMod.TouchVelocity();
		dm.icingDMod.TouchVelocity();
		dm.ProcessDough(true);
		dm.ProcessIcing(true);
		dm.UpdateUVs(false);
		dm.SetCollision(false);

		// Rebuilds the rolled dough so the cleared hole shows.
		dMgr.ProcessDough(false);
	}

	public void ShowCurrentCookie()
	{
		cookies[playerCookieCount - 1].SetActive(true);

		cookies[playerCookieCount - 1].GetComponent<DoughManager>().Update();
	}

	public void SetCookieInHere(int i, GameObject targetParent)
	{
		Global.DebugLog("Setting cookie under: " + targetParent.name);
		cookies[i].GetComponent<ObjectTracker>().SetFakeParent(targetParent, true);
	}

	public float CutterHeight(int cutter, Vector2 pos)
	{
		// Centres the square on pos; unlike the cut tests, no cutter offset is applied.
		int offsetX = Mathf.FloorToInt(pos.x - cutterScale * 0.5f);
		int offsetY = Mathf.FloorToInt(pos.y - cutterScale * 0.5f);

		float maxHeight = -1;

		for (int y = 0; y < cutterScale; ++y)
		{
			for (int x = 0; x < cutterScale; ++x)
			{
				// Multiplying by coverage makes cells outside the shape count as zero height.
				float testH = dMod.GetHeight(offsetX + x, offsetY + y) * this.IsInCutter(cutter, x, y);

				if (testH > maxHeight)
					maxHeight = testH;
			}
		}

		return maxHeight;
	}

	public int TestCutterCut(int cutter, Vector2 pos)
	{
		int offsetX = Mathf.FloorToInt(pos.x - cutterScale * 0.5f - cutterOffsets[cutter].x);
		int offsetY = Mathf.FloorToInt(pos.y - cutterScale * 0.5f - cutterOffsets[cutter].y);

		float step = 1.0f / cutScaler;

		int pixelsInside = 0;
		int pixelsAboveAminimum = 0;

		float maxHeight = 0;

		// Cells at least half the target rolling thickness count toward coverage.
		float minimumHeight = DoughModifier.targetRollingThickness * 0.5f;

		for (float y = 0; y < cutterScale; y += step)
		{
			for (float x = 0; x < cutterScale; x += step)
			{
				if (this.IsInCutter(cutter, x, y) > 0.1f)
				{
					++pixelsInside;

					float testH = dMod.GetHeight(offsetX + x, offsetY + y);

					if (testH > maxHeight)
						maxHeight = testH;

					if (testH >= minimumHeight)
						++pixelsAboveAminimum;
				}
			}
		}

		Global.DebugLog("Trying to Cut. Max Height: " + maxHeight + "  cookie ratio: " + pixelsAboveAminimum / (float)pixelsInside);
		// For 200 covered cells with 90 above the minimum the ratio is 0.45, below 0.5, so bit 2
		// is set; with no covered cells the ratio is NaN, the comparison is false and bit 2 stays
		// clear.
		int cookieOut = ((pixelsAboveAminimum / (float)pixelsInside) < 0.5f) ? 2 : 0;

		return cookieOut | (maxHeight >= maxCookieThickness ? 1 : 0);
	}

	public void GetAndCutCutter(int cutter, Vector2 pos, ref float[] heightData, ref float[] icingHeightData)
	{
		int offsetX = Mathf.FloorToInt(pos.x - cutterScale*0.5f - cutterOffsets[cutter].x);
		int offsetY = Mathf.FloorToInt(pos.y - cutterScale*0.5f - cutterOffsets[cutter].y);

		int count = 0;

		float step = 1.0f / cutScaler;

		// Fills heightData row-major with (cutterScale × cutScaler)² entries, 256 for a scale of
		// 16 at one sample per cell, so the array must hold at least that many.
		for (float y = 0; y < cutterScale; y += step)
		{
			for (float x = 0; x < cutterScale; x += step)
			{
				heightData[count] = dMod.GetHeight(offsetX + x, offsetY + y) * this.IsInCutter(cutter, x, y);
				++count;
			}
		}

		for (float y = 0; y < cutterScale; ++y)
		{
			for (float x = 0; x < cutterScale; ++x)
			{
				// The rolled dough stride is meshWidthV, so the cut region is cleared in place;
				// cells off the grid are skipped.
				int index = (int)((y + offsetY) * dMod.meshWidthV + x + offsetX);

				if (index >= 0 && index < dMod.h0.Length && x + offsetX >= 0 && x + offsetX < dMod.meshWidthV)
				{
					// Partial coverage keeps a fraction of the height: a mask alpha of 128 leaves
					// about half.
					dMod.h0[index] *= (1 - this.IsInCutter(cutter, x, y));
				}
			}
		}

		// The icing gets the same heights as the dough for the icing array's length, so heightData
		// must be at least that long.
		for (int i = icingHeightData.Length, j = 0; j < i; ++j)
		{
			icingHeightData[j] = heightData[j];
		}
	}

	private float IsInCutter(int cutter, float x, float y)
	{
		float step = 1.0f / cutScaler;

		// Cells within one step of the square's edge report no coverage, so the outer rim is never
		// cut.
		if (x <= step || y <= step || x >= cutterScale - step || y >= cutterScale - step)
			return 0;

		// Scales a cell position to a mask pixel: with __width 64 and cutterScale 16, x 5 maps to
		// pixel 20.
		int newx = (int)((x * __width) / (float)cutterScale);
		int newy = (int)((y * __width) / (float)cutterScale);
		// Alpha over 255 gives coverage from 0 to 1.
		return (float)cutterData[cutter][newy * __width + newx]/255.0f;
	}

	public void SetBrowning(float howBurnt)
	{
		foreach(GameObject go in cookies)
		{
			if(go != null)
				SetDoughMaterial(go.GetComponent<DoughManager>().doughDMod.renderer.material, howBurnt);
		}
		foreach (GameObject go in GameManager.sInst.bingsCookies)
		{
			SetDoughMaterial(go.renderer.material, howBurnt);
		}
	}

	private void SetDoughMaterial(Material mat, float howBurnt)
	{
		// The colour curve picks a horizontal offset into the sideways texture, while the burnt
		// curve drives the bakedness value.
		mat.SetTextureOffset("_SidewaysTexture", new Vector2(cookieColour.Evaluate(howBurnt), 0));
		mat.SetFloat("_Bakedness", cookieBurnt.Evaluate(howBurnt));
	}
}
