/*
 * Shows one of several pages in a scroll view by fading a CanvasGroup in or out through its own
 * camera. Awake narrows that camera to a fixed width-to-height ratio, centred on screen. Update
 * steps alpha by fadeSpeed and disables itself at either end, and a finished fade-out deactivates
 * the object and its camera. ShowPage selects a page and fades it in, while SetFadeIn(false) fades
 * out.
 */
using UnityEngine;

public class TextPageController : MonoBehaviour 
{
	public static TextPageController sInst = null;

	public GameObject[] pages;
	public Camera pageCamera;

	public float fadeSpeed;

	float alpha = 0;
	bool fadeIn = false;

	private float pageWidthRatio = 1.2222222f;

	void Awake()
	{
		Global.Assert(sInst == null, "Singleton fail. Instance already exists: " + sInst);
		GetComponent<CanvasGroup>().alpha = 0;

		sInst = this;

		Rect pageRect = pageCamera.pixelRect;
		// Width follows height: a view 900 pixels high becomes about 1100 wide and starts at 410
		// on a 1920-wide screen.
		float newWidth = pageRect.height * pageWidthRatio;

		pageCamera.pixelRect = new Rect(Screen.width * 0.5f - newWidth * 0.5f, pageRect.yMin, newWidth, pageRect.height);

		pageCamera.gameObject.SetActive(false);
	}

	public bool PageActive()
	{
		// True during either fade as well as while the page is fully shown.
		return alpha > 0;
	}

	// Use this for initialization
	void Start () 
	{
		enabled = false;
		gameObject.SetActive(false);
		pageCamera.gameObject.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (fadeIn)
		{
			if (alpha < 1.0f)
			{
				alpha += Time.deltaTime * fadeSpeed;
				if (alpha >= 1.0f)
				{
					alpha = 1.0f;
					enabled = false;
				}

				GetComponent<CanvasGroup>().alpha = alpha;
			}
		}
		else
		{
			if (alpha > 0.0f)
			{
				alpha -= Time.deltaTime * fadeSpeed;
				if (alpha <= 0.0f)
				{
					alpha = 0.0f;
					enabled = false;
					gameObject.SetActive(false);
					pageCamera.gameObject.SetActive(false);
				}

				GetComponent<CanvasGroup>().alpha = alpha;
			}
		}
	}

	public void ShowPage(int pageIndex)
	{
		// Re-enable EB
		enabled = true;

		// Active page
		for (int i = 0; i < pages.Length; i++)
		{
			// pageIndex must index pages; the chosen page is the only active one, and it also
			// becomes the scroll content.
			pages[i].SetActive(i == pageIndex);
		}

		alpha = 0;
		GetComponent<CanvasGroup>().alpha = 0;

		// Update scroll view page
		GetComponent<UnityEngine.UI.ScrollRect>().content = pages[pageIndex].GetComponent<RectTransform>();

		SetFadeIn(true);
	}

	public void SetFadeIn(bool newFadeIn)
	{
		enabled = true;

		fadeIn = newFadeIn;
		gameObject.SetActive(true);
		pageCamera.gameObject.SetActive(true);
	}
}
