// Stand-in for the F.O.X ad-tracking / analytics plug-in (FoxPlugin): nothing is sent; each call is logged
// and recorded in Calls.
using System.Collections.Generic;
using UnityEngine;

public static class FoxPlugin
{
	/// Every call made, in order, as written in the log (e.g. "FoxPlugin.sendLtv(1488)").
	public static readonly List<string> Calls = new List<string>();

	public static void sendStartSession() { Record("sendStartSession()"); }

	public static void sendConversion(string url) { Record("sendConversion(\"" + url + "\")"); }

	public static void sendLtv(int ltvId) { Record("sendLtv(" + ltvId + ")"); }

	static void Record(string call)
	{
		string line = "FoxPlugin." + call;
		Calls.Add(line);
		Debug.Log(line);
	}
}
