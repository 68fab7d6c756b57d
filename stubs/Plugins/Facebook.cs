// Stand-in for the Facebook Android plug-in: the sign-in/ad service is not rebuilt, so init does nothing.
public class FacebookAndroid
{
	public static void init(bool printDebugInfo) { }
}
