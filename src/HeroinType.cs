/*
 * Integer codes for the two heroines, 1 and 2; TicketMaster turns them into sprite name parts.
 */
using System;

[Serializable]
public class HeroinType
{
	[NonSerialized]
	public const int Chitoge = 1;
	[NonSerialized]
	public const int Onodera = 2;
}
