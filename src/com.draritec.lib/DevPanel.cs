namespace com.draritec.lib
{
	/// <summary>
	/// Settings of the maker's developer panel. This game switches the panel's triggers off and
	/// never shows it, so the settings are only kept.
	/// </summary>
	public static class DevPanel
	{
		public static bool showOnHoldingFourFingers = true;
		public static bool showOnHoldingSettingsButton = true;
		public static bool showOnControlSlash = true;

		// Part of the screen width the panel takes.
		static float widthFraction = 0.5f;

		public static void SetWidthFraction(float fraction)
		{
			widthFraction = fraction;
		}
	}
}
