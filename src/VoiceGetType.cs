/*
 * Codes 1 to 4 named Opened, Fureai, Chart and Birthday, for how a voice is obtained.
 */
using System;

[Serializable]
public class VoiceGetType 
{
	[NonSerialized]
	public const int Opened = 1;
	[NonSerialized]
	public const int Fureai = 2;
	[NonSerialized]
	public const int Chart = 3;
	[NonSerialized]
	public const int Birthday = 4;
}
