// Stand-in for the F.O.X ad-tracking / analytics plug-in (FoxPlugin): nothing is sent; each call is logged.
using UnityEngine;

public static class FoxPlugin
{
	public static void sendStartSession() { Record("sendStartSession()"); }

	public static void sendConversion(string url) { Record("sendConversion(\"" + url + "\")"); }

	public static void sendLtv(int ltvId) { Record("sendLtv(" + ltvId + ")"); }

	static void Record(string call)
	{
		Debug.Log("FoxPlugin." + call);
	}
}
