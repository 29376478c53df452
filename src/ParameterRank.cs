/*
 * Integer ranks from None at 0 up to S at 6; TicketMaster indexes its number table with them and
 * picks sprite names by them.
 */
using System;

[Serializable]
public class ParameterRank
{
	[NonSerialized]
	public const int None = 0;
	[NonSerialized]
	public const int E = 1;
	[NonSerialized]
	public const int D = 2;
	[NonSerialized]
	public const int C = 3;
	[NonSerialized]
	public const int B = 4;
	[NonSerialized]
	public const int A = 5;
	[NonSerialized]
	public const int S = 6;
}
