// Stand-in of the MiniJSON library (namespace XUtil), written for this project's calls, over System.Text.Json.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace XUtil
{
	public class MiniJSON
	{
		static readonly JsonSerializerOptions plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		// Objects -> Hashtable, arrays -> ArrayList, numbers -> double; null when the text is not JSON.
		public static object jsonDecode(string json)
		{
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json))
				{
					return Convert(doc.RootElement);
				}
			}
			catch (Exception)
			{
				return null;
			}
		}

		static object Convert(JsonElement e)
		{
			switch (e.ValueKind)
			{
				case JsonValueKind.Object:
					Hashtable h = new Hashtable();
					foreach (JsonProperty p in e.EnumerateObject())
					{
						h[p.Name] = Convert(p.Value);
					}
					return h;
				case JsonValueKind.Array:
					ArrayList a = new ArrayList();
					foreach (JsonElement v in e.EnumerateArray())
					{
						a.Add(Convert(v));
					}
					return a;
				case JsonValueKind.String:
					return e.GetString();
				case JsonValueKind.Number:
					return e.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		public static string jsonEncode(object json)
		{
			StringBuilder sb = new StringBuilder();
			Write(sb, json);
			return sb.ToString();
		}

		static void Write(StringBuilder sb, object o)
		{
			if (o == null)
			{
				sb.Append("null");
			}
			else if (o is bool b)
			{
				sb.Append(b ? "true" : "false");
			}
			else if (o is int || o is double)
			{
				sb.Append(((IFormattable)o).ToString(null, CultureInfo.InvariantCulture));
			}
			else if (o is IDictionary d)
			{
				sb.Append('{');
				bool first = true;
				foreach (DictionaryEntry kv in d)
				{
					sb.Append(first ? "" : ",");
					first = false;
					Write(sb, kv.Key.ToString());
					sb.Append(':');
					Write(sb, kv.Value);
				}
				sb.Append('}');
			}
			else if (o is IList l)
			{
				sb.Append('[');
				for (int i = 0; i < l.Count; i++)
				{
					sb.Append(i > 0 ? "," : "");
					Write(sb, l[i]);
				}
				sb.Append(']');
			}
			else
			{
				sb.Append(JsonSerializer.Serialize(o.ToString(), plain));
			}
		}
	}
}
