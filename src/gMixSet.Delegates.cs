/*
 * Delegate types for a parameterless callback and one receiving two cards.
 */
using System;

public partial class gMixSet
{
	public delegate void OnActive();

	public delegate void OnMixStart(Card cardA, Card cardB);
}
