// Stand-in for the Unity engine (nothing drawn): immediate-mode GUI; a button is pressed when its text (trimmed) is Engine.guiClick; what an OnGUI pass draws is listed in Engine.guiDrawn.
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
			Drawn(text, true);
			if (Engine.guiClick == null || text == null || text.Trim() != Engine.guiClick) return false;
			Engine.guiClick = null;
			return true;
		}

		// Lists what is drawn: "[text]" for a button, the text for a label; blank ones are left out.
		internal static void Drawn(string text, bool button)
		{
			if (text == null || text.Trim().Length == 0) return;
			text = text.Trim().Replace("\n", " / ");
			Engine.guiDrawn.Add(button ? "[" + text + "]" : text);
		}

		public static bool Button(Rect position, string text) { return Pressed(text); }

		public static void Label(Rect position, string text)
		{
			Drawn(text != null && color != Color.white ? text + " " + color : text, false);
		}

		public static int Toolbar(Rect position, int selected, string[] texts)
		{
			for (int i = 0; i < texts.Length; i++)
				if (Pressed(texts[i])) selected = i;
			return selected;
		}
	}

	public class GUILayout
	{
		public static bool Button(string text) { return GUI.Pressed(text); }

		public static void Label(string text) { GUI.Drawn(text, false); }

		public static float HorizontalSlider(float value, float leftValue, float rightValue) { GUI.Drawn("slider " + value, false); return value; }
	}
}
