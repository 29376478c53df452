/*
 * Delegate type, nested in gShopSelectWindow, for a callback receiving a PackBanner.
 */
using System;

public partial class gShopSelectWindow
{
	public delegate void OnPackBuyStart(PackBanner packBanner);
}
