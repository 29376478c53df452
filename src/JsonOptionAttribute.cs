using System;

/// <summary>
/// The field may be absent when reading (no warning, the field keeps its value); it is still written.
/// </summary>
[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
public class JsonOptionAttribute : Attribute
{
	public JsonOptionAttribute()
	{
	}
}
