using System;

/// <summary>
/// The field is never read from nor written to JSON or MessagePack.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class JsonIgnoreAttribute : Attribute
{
	public JsonIgnoreAttribute()
	{
	}
}
