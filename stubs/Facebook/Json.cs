// Stands in for Facebook.MiniJSON (the SDK's JSON helper): Json.Deserialize parses JSON for real with
// System.Text.Json and gives MiniJSON's shapes (Dictionary<string, object>, List<object>, string, long,
// double, bool, null); text that is not JSON gives null.
using System.Collections.Generic;
using System.Text.Json;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		public static object Deserialize(string json)
		{
			if (json == null)
				return null;
			try {
				using (JsonDocument doc = JsonDocument.Parse(json))
					return Value(doc.RootElement);
			} catch (JsonException) {
				return null;
			}
		}

		static object Value(JsonElement e)
		{
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				var d = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject())
					d[p.Name] = Value(p.Value);
				return d;
			case JsonValueKind.Array:
				var l = new List<object>();
				foreach (JsonElement i in e.EnumerateArray())
					l.Add(Value(i));
				return l;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number:
				long n;
				return e.TryGetInt64(out n) ? (object)n : e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
			}
		}
	}
}
