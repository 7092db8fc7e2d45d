// Stands in for the GameSparks SDK's GSJson: JSON text to Dictionary/List/double/bool/string/null and back.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace GameSparks.Core
{
	public static class GSJson
	{
		public static object From(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return null;
			}
			using (JsonDocument document = JsonDocument.Parse(json))
			{
				return Read(document.RootElement);
			}
		}

		static object Read(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					Dictionary<string, object> dict = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
					{
						dict[property.Name] = Read(property.Value);
					}
					return dict;
				case JsonValueKind.Array:
					List<object> list = new List<object>();
					foreach (JsonElement item in element.EnumerateArray())
					{
						list.Add(Read(item));
					}
					return list;
				case JsonValueKind.String: return element.GetString();
				case JsonValueKind.Number: return element.GetDouble();
				case JsonValueKind.True: return true;
				case JsonValueKind.False: return false;
				default: return null;
			}
		}

		public static string To(object value)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				{
					Write(writer, value);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static void Write(Utf8JsonWriter writer, object value)
		{
			if (value is GSData data)
			{
				value = data.BaseData;
			}
			switch (value)
			{
				case null: writer.WriteNullValue(); break;
				case string s: writer.WriteStringValue(s); break;
				case bool b: writer.WriteBooleanValue(b); break;
				case long l: writer.WriteNumberValue(l); break;
				case int i: writer.WriteNumberValue(i); break;
				case IDictionary<string, object> dict:
					writer.WriteStartObject();
					foreach (KeyValuePair<string, object> pair in dict)
					{
						writer.WritePropertyName(pair.Key);
						Write(writer, pair.Value);
					}
					writer.WriteEndObject();
					break;
				case IEnumerable list:
					writer.WriteStartArray();
					foreach (object item in list)
					{
						Write(writer, item);
					}
					writer.WriteEndArray();
					break;
				default: writer.WriteNumberValue(Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture)); break;
			}
		}
	}
}
