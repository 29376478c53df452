using System;

/// <summary>
/// Maps a field to a JSON key and says whether it may be absent when reading. A non-public field with
/// this attribute is serialised too. The third flag is always written false by the game and has no
/// effect.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class JsonFieldAttribute : Attribute
{
	public readonly string Name;
	public readonly bool Optional;

	public JsonFieldAttribute(string name, bool optional, bool reserved)
	{
		Name = name;
		Optional = optional;
	}
}
