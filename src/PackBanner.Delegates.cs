/*
 * Delegate type for a callback that receives a PackBanner.
 */
using System;

public partial class PackBanner
{
	public delegate void OnPackBannerSelect(PackBanner packBanner);
}
