using System;

/// <summary>
/// Maps a field to another JSON key. The field is required when reading unless it also carries
/// [JsonOption]; a non-public field with this attribute is serialised too.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class JsonNameAttribute : Attribute
{
	public readonly string Name;

	public JsonNameAttribute(string name)
	{
		Name = name;
	}
}
