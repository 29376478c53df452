using System;
using UnityEngine;

public static class Constant
{
	/// <summary>
	/// Folder for the files the game saves on the device; ends with '/'.
	/// </summary>
	public static string AssetSavePath
	{
		get { return Application.persistentDataPath + "/"; }
	}
}
