/*
 * Draws a debug button menu only while the static activeMenu is 0. The buttons trigger baking,
 * restart the game, or switch activeMenu to sub-menu numbers that other code tests through
 * MenuSetup. A value of -1 means no menu is shown.
 */
using UnityEngine;

public class DebugMenu : MonoBehaviour
{
	public static int activeMenu = -1;

	public bool useDebug;

	void Start ()
	{

	}

	public static bool MenuSetup(int targetMenu)
	{
		if (targetMenu == activeMenu)
		{
			return true;
		}

		return false;
	}

	public static void ToggleDebugMenu()
	{
		// Any non-negative value, including a sub-menu number, toggles to -1, and -1 toggles to 0.
		activeMenu = (activeMenu >= 0)?(-1):(0);
	}
	
	void OnGUI()
	{
		if (activeMenu != 0)
			return;
		
		Global.OnGUIScale ();

		// show main debug buttons
		if (GUILayout.Button ("OVEN TRIGGER"))
		{
			// The cookie count is set to 1 before baking.
			GameManager.sInst.playerDough.GetComponent<DoughCutter>().playerCookieCount = 1;
			GameManager.sInst.Action_BakeCookie();
		}
		if (GUILayout.Button ("BING ANIMS"))
		{
			activeMenu = 1;
		}
		if (GUILayout.Button ("FLOP ANIMS"))
		{
			activeMenu = 3;
		}
		if (GUILayout.Button ("VOICE ANIMS"))
		{
			activeMenu = 5;
		}
		if (GUILayout.Button ("DOUGH"))
		{
			activeMenu = 2;
		}
		if (GUILayout.Button ("CAMERA"))
		{
			activeMenu = 4;
		}
		if (GUILayout.Button ("Restart"))
		{
			// postBaking is set before Action_Restart runs.
			GameManager.sInst.postBaking = true;
			GameManager.sInst.Action_Restart();
		}

		Global.OnGUIScaleEnd ();
	}
}
