/*
 * Integer codes for kinds of item effects, kept as compile-time constants that are copied into
 * calling code; the class holds no instance state.
 */
using System;

[Serializable]
public class ItemType
{
	/// <summary>
	/// Codes run from 1 to 8, so a default int of 0 matches no kind.
	/// </summary>
	[NonSerialized]
	public const int FureaiRecover = 1;

	[NonSerialized]
	public const int ActionRecover = 2;

	[NonSerialized]
	public const int MoveBoost = 3;

	[NonSerialized]
	public const int StudyBoost = 4;

	[NonSerialized]
	public const int GirlsBoost = 5;

	[NonSerialized]
	public const int MoodChange = 6;

	[NonSerialized]
	public const int MoodCalc = 7;

	[NonSerialized]
	public const int DoubleRecover = 8;
}
