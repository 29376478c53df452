using System;

/// <summary>
/// One row of the boot menu: the label shown and the method that SendMessage calls.
/// </summary>
[Serializable]
public class MenuEntry
{
	public string MenuName;
	public string FuncName;
}
