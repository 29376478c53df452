/*
 * Integer mood codes 0 to 4. ToString gives a Japanese label for 1 to 4 and an empty string for 0
 * or any other value.
 */
using System;

[Serializable]
public class Mood
{
	[NonSerialized]
	public const int None = 0;
	[NonSerialized]
	public const int Anger = 1;
	[NonSerialized]
	public const int Normal = 2;
	[NonSerialized]
	public const int Good = 3;
	[NonSerialized]
	public const int Love = 4;
	
	public static string ToString(int mood)
	{
		if(mood == 1)
		{
			return "おこ";
		}
		else if(mood == 2)
		{
			return "普通";
		}
		else if(mood == 3)
		{
			return "ごきげん";
		}
		else if(mood == 4)
		{
			return "デレデレ";
		}
		
		return string.Empty;
	}
}
