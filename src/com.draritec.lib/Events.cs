namespace com.draritec.lib
{
	/// <summary>
	/// Named events. Nothing in the game listens, so sending one only logs it.
	/// </summary>
	public static class Events
	{
		public static void Send(string eventName)
		{
			Global.DebugLog("Event: " + eventName);
		}
	}
}
