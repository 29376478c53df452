// Stand-in for the TestFlight SDK plug-in (beta-test check points and remote log): each call is logged.
using UnityEngine;

public static class TestFlight
{
	public static void PassCheckPoint(string checkPoint) { Debug.Log("TestFlight.PassCheckPoint: " + checkPoint); }

	public static void Log(string message) { Debug.Log("TestFlight.Log: " + message); }
}
