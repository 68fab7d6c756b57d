using UnityEngine;
using UnityEngine.UI;

public partial class DoughCutter : MonoBehaviour
{
    /// <summary>
    /// Upper bound on cookies the player may cut; the cookie and target arrays are expected to hold
    /// at least this many entries.
    /// </summary>
    public const int MAX_COOKIES = 2;

    private const float cookieColourWidth = 0.01f;
    public const float maxCookieThickness = 0.03f;
    /// <summary>
    /// Fraction of a cutter shape that must be cut for a cookie to count.
    /// </summary>
    public const float cookieCutRatioRequired = 0.5f;

    public Texture2D[] cutters;
    public int currentCutter;
    public Vector2 currentCutterPos;
    public int baseCutterScale;
    public int cutterScale;
    public Material cookieMaterial;
    public int __width;

    /// <summary>
    /// Filled at runtime, so hidden from the Inspector.
    /// </summary>
    [HideInInspector]
    public GameObject[] cookies;
    public GameObject[] cookieTrayTargets;
    public GameObject[] coolingRackTargets;

    
    public GameObject[] flopsTrayTargets;
    public GameObject[] flopsCoolingRackTargets;

    public int playerCookieCount;
    public AnimationCurve cookieColour;
    public AnimationCurve cookieBurnt;

    private DoughManager dMgr;

    public DoughModifier dMod;

    private Vector3[] cutterOffsets;

    public bool cookiesInitialisedDC;
}
