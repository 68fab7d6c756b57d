using UnityEngine;

/// <summary>
/// Bing's own cookie, the one he decorates beside the player and eats in the presentation. The
/// decorating steps arrive as animation events from Bing's clips through DecoratingEvents, and
/// each one shows a layer of the cookie.
/// </summary>
public class BingCookieManager : MonoBehaviour {

	public static BingCookieManager sInst = null;

	/// <summary>
	/// Root of Bing's cookie. It carries an ObjectTracker, which BingAnimationManager points at the
	/// decorating or the presentation spot. The layers below are its children.
	/// </summary>
	public GameObject	cookie;
	public GameObject	icing;
	public GameObject	sprinkles;
	public GameObject	decorations;

	void Awake()
	{
		Global.Assert( sInst == null, "Singleton fail. Instance already exists: " + sInst);
		sInst = this;
	}

	/// <summary>
	/// Takes every decoration off again. Whether the cookie itself shows is left to ShowCookie.
	/// </summary>
	public void Reset()
	{
		icing.SetActive(false);
		sprinkles.SetActive(false);
		decorations.SetActive(false);
	}

	public void ShowCookie(bool show)
	{
		cookie.SetActive(show);
	}

	public void AddIcing()
	{
		icing.SetActive(true);
	}

	public void AddSprinkles()
	{
		sprinkles.SetActive(true);
	}

	public void AddDecorations()
	{
		decorations.SetActive(true);
	}

	/// <summary>
	/// Flop's response to a step of Bing's decoration set ("Decorate" clip): 0 icing, 1 sprinkles,
	/// any later step a piece.
	/// </summary>
	public void DecoSetResponse(int step)
	{
		switch (step)
		{
			case 0 :
				FlopAnimationManager.sInst.RequestFlopInterest(BingAnimationManager.eBingAction.EBA_ICING_ICING);
				break;
			case 1 :
				FlopAnimationManager.sInst.RequestFlopInterest(BingAnimationManager.eBingAction.EBA_DECORATING_SHAKE);
				break;
			default :
				FlopAnimationManager.sInst.RequestFlopInterest(BingAnimationManager.eBingAction.EBA_DECORATING_PIECE);
				break;
		}
	}
}
