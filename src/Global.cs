/*
 * Holds game-wide flags and camera references, plus small helpers for gated logging, integer and
 * vector maths, random picks, material colour edits and scaled immediate-mode GUI. The logging
 * helpers write only while debugLogging is set, so Assert stays silent otherwise. OnGUIScale and
 * OnGUIScaleEnd must be called as a pair around GUI drawing, because the second restores the
 * matrix the first saved.
 */
using UnityEngine;

public static class Global
{
    public static bool demoBuild;
    public const int MAX_LEVELS = 100;

    public static Camera HUDCamera;

    public static bool debugDrawing;
    public static bool debugLogging;
    public static bool debugMode;
    private static string lastLogWarning;
    private static string lastLog;

    public static void DebugLog(string text)
    {
        if (Global.debugLogging)
        {
			lastLog = text;
            Debug.Log(text);
        }
    }

    public static void DebugLogWarning(string text)
    {
        if (Global.debugLogging)
        {
			lastLogWarning = text;
            Debug.LogWarning(text);
        }
    }

    public static void DebugLogError(string text)
    {
        if (Global.debugLogging)
        {
            // Debug.Break pauses the editor's play mode before the error is logged.
            Debug.Break();
            Debug.LogError(text);
        }
    }

    public static void Assert(bool cond, string text)
    {
        if (!cond)
        {
            DebugLogError(text);
        }
    }

    public static int FullMod(int x, int mod)
    {
        // C# % keeps the sign of x, so a negative remainder is shifted up: FullMod(-7, 3) gives -1
        // + 3 = 2.
        int result = x % mod;
        return result < 0 ? result + mod : result;
    }

	public static float Magnitude(Vector2 vec)
	{
		return LengthOfVector(vec.x, vec.y);
	}
	public static float Magnitude(float x, float y)
	{
		return LengthOfVector(x, y);
	}
	public  static float LengthOfVector(float x, float y)
	{
		float xp = Mathf.Abs(x);
		float yp = Mathf.Abs(y);
		
		float a, b;
		if(xp > yp)
		{
			a = xp;
			b = yp;
		}
		else
		{
			a = yp;
			b = xp;
		}
		// Approximates the Euclidean length as an octagon, exact along the axes and diagonals and
		// up to about 8% high between them: (3, 4) gives 4 + 3 * 0.414 = 5.24 against a true
		// length of 5.
		float length = a+b*0.414213562f;
		return length;
	}

    public static Camera mainCamera = null;
	
	public static void OnGUIScale()
	{
		float scaleFactor = 3;
        float width = Screen.width;
        float height = Screen.height;
		
		// Scales against a 1920x1080 reference, multiplied by three: at 1280x720 both factors are
		// 2/3 * 3 = 2.
		float sx = (width/1920)*scaleFactor;
		float sy = (height/1080)*scaleFactor;
		Vector3 lScale = new Vector3(sx, sy, 1);
		
		oldGUIMatrix = GUI.matrix;
		GUI.matrix = Matrix4x4.TRS(new Vector3(lScale.x, lScale.y, 0), Quaternion.identity, lScale);
		
		GUILayout.Label("\n");					
	}
	
    private static Matrix4x4 oldGUIMatrix;
    public static void OnGUIScaleEnd()
	{
    	GUI.matrix = oldGUIMatrix;
	}

    /// <summary>
    /// Range(0, 100) yields 0..99 and the test is &lt;, so perc 0 never passes and perc 100 or
    /// more always passes.
    /// </summary>
    public static bool RandomPercentage(int perc)
    {
        return Random.Range(0, Global.MAX_LEVELS) < perc;
    }

    public static string GetRandomString(params string[] strings)
    {
        // With no arguments there is no element to index.
        return strings[Random.Range(0, strings.Length)];
    }

    public static void SetMaterialAlpha(Material mat, float alpha)
    {
        Color col = mat.color;
        col.a = alpha;
        mat.color = col;
    }

    public static void SetColourKeepAlpha(Material mat, Color newCol)
    {
        Color col = mat.color;
        col.r = newCol.r;
        col.g = newCol.g;
        col.b = newCol.b;
        mat.color = col;
    }

    public static string GetAnimName(Animator animationSrc, int hashName)
    {
        return string.Empty;
    }

    public static int ListSelect(ref int idx, int[] set)
    {
        // Advances the index before reading and wraps at the end: idx 2 of a 3-item set becomes 0
        // and returns set[0].
        idx = (idx + 1) % set.Length;
        return set[idx];
    }
}
