/*
 * Rarity codes 1 to 5, from N to SR; TicketMaster maps them to sprite name parts.
 */
using System;

[Serializable]
public class Rarity
{
	[NonSerialized]
	public const int N = 1;
	[NonSerialized]
	public const int HN = 2;
	[NonSerialized]
	public const int R = 3;
	[NonSerialized]
	public const int HR = 4;
	[NonSerialized]
	public const int SR = 5;
}
