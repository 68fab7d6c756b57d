// Stand-in for the Unity engine (nothing drawn): immediate-mode GUI; a button is pressed when its text is Engine.guiClick.
using System;

namespace UnityEngine
{
	public class GUI
	{
		public static Color color = Color.white;
		public static Matrix4x4 matrix = Matrix4x4.identity;

		// Pressing clears Engine.guiClick, so whoever set it can see that the label was there.
		internal static bool Pressed(string text)
		{
			if (Engine.guiClick == null || text != Engine.guiClick) return false;
			Engine.guiClick = null;
			return true;
		}

		public static bool Button(Rect position, string text) { return Pressed(text); }

		public static void Label(Rect position, string text) { }

		public static int Toolbar(Rect position, int selected, string[] texts)
		{
			for (int i = 0; i < texts.Length; i++)
				if (Pressed(texts[i])) return i;
			return selected;
		}
	}

	public class GUILayout
	{
		public static bool Button(string text) { return GUI.Pressed(text); }

		public static void Label(string text) { }

		public static float HorizontalSlider(float value, float leftValue, float rightValue) { return value; }
	}
}
