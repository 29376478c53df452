/*
 * Custom attribute carrying a name string and an integer index as public fields.
 */
using System;

public class BootMenuItemAttribute : Attribute
{
	public string Name;
	public int Index;
}
