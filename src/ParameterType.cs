/*
 * Codes 1 to 3 for the three parameter kinds. ToString returns their Japanese label, or an empty
 * string for any other value.
 */
using System;

[Serializable]
public class ParameterType
{
	[NonSerialized]
	public const int Move = 1;
	[NonSerialized]
	public const int Study = 2;
	[NonSerialized]
	public const int Girls = 3;
	
	public static string ToString(int parameter)
	{
		if(parameter == ParameterType.Move)
		{
			return "運動";
		}
		else if(parameter == ParameterType.Study)
		{
			return "勉強";
		}
		else if(parameter == ParameterType.Girls)
		{
			return "女子力";
		}
		
		return string.Empty;
	}
}
