// Stand-in for MiniJSON (the static-class JSON helper of the Prime31 flavour), on System.Text.Json: jsonDecode gives
// Hashtable, ArrayList, double, string, bool or null; jsonEncode writes dictionaries, lists, strings, numbers, bools, null.
using System.Collections;
using System.Text.Json;

public class MiniJSON
{
	/// The parsed value, or null when json is not valid JSON.
	public static object jsonDecode(string json)
	{
		if (json == null) return null;
		try
		{
			using (JsonDocument document = JsonDocument.Parse(json)) return ToValue(document.RootElement);
		}
		catch (JsonException)
		{
			return null;
		}
	}

	public static string jsonEncode(object json)
	{
		return JsonSerializer.Serialize(json);
	}

	static object ToValue(JsonElement element)
	{
		switch (element.ValueKind)
		{
			case JsonValueKind.Object:
				var table = new Hashtable();
				foreach (JsonProperty property in element.EnumerateObject()) table[property.Name] = ToValue(property.Value);
				return table;
			case JsonValueKind.Array:
				var list = new ArrayList();
				foreach (JsonElement item in element.EnumerateArray()) list.Add(ToValue(item));
				return list;
			case JsonValueKind.String: return element.GetString();
			case JsonValueKind.Number: return element.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
		}
	}
}
