// Stand-in for the MiniJSON single-file library (MiniJSON.Json), handing on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace MiniJSON
{
	public static class Json
	{
		/// Objects become Dictionary<string, object>, arrays List<object>, integers long, other
		/// numbers double; invalid JSON gives null.
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
				{
					return ToObject(document.RootElement);
				}
			}
			catch (JsonException)
			{
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				{
					Write(writer, obj);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		private static object ToObject(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dictionary = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						dictionary[property.Name] = ToObject(property.Value);
					}
					return dictionary;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in element.EnumerateArray())
					{
						list.Add(ToObject(item));
					}
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					long integer;
					// A whole number too large for a long comes back here as a double. MiniJSON
					// decides by whether a decimal point is present, so it returns 0 for such a
					// number.
					if (element.TryGetInt64(out integer))
					{
						return integer;
					}
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}

		private static void Write(Utf8JsonWriter writer, object value)
		{
			if (value == null)
			{
				writer.WriteNullValue();
			}
			else if (value is string || value is char || value is Enum)
			{
				writer.WriteStringValue(value.ToString());
			}
			else if (value is bool)
			{
				writer.WriteBooleanValue((bool)value);
			}
			else if (value is IDictionary)
			{
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					writer.WritePropertyName(entry.Key.ToString());
					Write(writer, entry.Value);
				}
				writer.WriteEndObject();
			}
			else if (value is IList)
			{
				writer.WriteStartArray();
				foreach (object item in (IList)value)
				{
					Write(writer, item);
				}
				writer.WriteEndArray();
			}
			else if (value is float)
			{
				writer.WriteNumberValue((float)value);
			}
			else if (value is double)
			{
				writer.WriteNumberValue((double)value);
			}
			else if (value is decimal)
			{
				writer.WriteNumberValue((decimal)value);
			}
			else if (value is ulong)
			{
				writer.WriteNumberValue((ulong)value);
			}
			else if (value is sbyte || value is byte || value is short || value is ushort || value is int || value is uint || value is long)
			{
				writer.WriteNumberValue(Convert.ToInt64(value));
			}
			else
			{
				writer.WriteStringValue(value.ToString());
			}
		}
	}
}
