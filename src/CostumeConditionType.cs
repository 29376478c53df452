/*
 * Integer codes for costume conditions: voice is 1, costume is 2.
 */
using System;

[Serializable]
public class CostumeConditionType
{
	[NonSerialized]
	public const int Voice = 1;
	[NonSerialized]
	public const int Costume = 2;
}
