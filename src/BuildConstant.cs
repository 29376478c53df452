using System;

/// <summary>
/// The build's flags. Debug builds show the boot menu and the debug panels; local mode runs on the
/// masters and dummy data shipped in Resources/dummy instead of the server.
/// </summary>
public static class BuildConstant
{
	public static bool isDebugMode = true;
	public static bool isStagingMode = false;
	public static bool isLocalMode = true;
}
