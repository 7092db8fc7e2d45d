// Stands in for Facebook.MiniJSON (the JSON reader and writer shipped with the Facebook SDK).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Facebook.MiniJSON
{
	public static class Json
	{
		// Objects become Dictionary<string, object>, arrays List<object>, whole numbers long,
		// other numbers double; null for null or text that is not JSON.
		public static object Deserialize(string json)
		{
			if (json == null)
			{
				return null;
			}
			try
			{
				Parser parser = new Parser(json);
				object value = parser.ReadValue();
				parser.SkipSpace();
				return parser.AtEnd ? value : null;
			}
			catch (FormatException)
			{
				return null;
			}
		}

		public static string Serialize(object obj)
		{
			StringBuilder sb = new StringBuilder();
			Write(sb, obj);
			return sb.ToString();
		}

		static void Write(StringBuilder sb, object value)
		{
			switch (value)
			{
				case null:
					sb.Append("null");
					break;
				case string s:
					WriteString(sb, s);
					break;
				case bool b:
					sb.Append(b ? "true" : "false");
					break;
				case char c:
					WriteString(sb, c.ToString());
					break;
				case IDictionary dict:
					sb.Append('{');
					bool firstKey = true;
					foreach (DictionaryEntry entry in dict)
					{
						if (!firstKey)
						{
							sb.Append(',');
						}
						firstKey = false;
						WriteString(sb, entry.Key.ToString());
						sb.Append(':');
						Write(sb, entry.Value);
					}
					sb.Append('}');
					break;
				case IEnumerable list:
					sb.Append('[');
					bool firstItem = true;
					foreach (object item in list)
					{
						if (!firstItem)
						{
							sb.Append(',');
						}
						firstItem = false;
						Write(sb, item);
					}
					sb.Append(']');
					break;
				case float f:
					sb.Append(f.ToString("R", CultureInfo.InvariantCulture));
					break;
				case double d:
					sb.Append(d.ToString("R", CultureInfo.InvariantCulture));
					break;
				case sbyte or byte or short or ushort or int or uint or long or ulong or decimal:
					sb.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
					break;
				default:
					WriteString(sb, value.ToString());
					break;
			}
		}

		static void WriteString(StringBuilder sb, string s)
		{
			sb.Append('"');
			foreach (char c in s)
			{
				switch (c)
				{
					case '"': sb.Append("\\\""); break;
					case '\\': sb.Append("\\\\"); break;
					case '\b': sb.Append("\\b"); break;
					case '\f': sb.Append("\\f"); break;
					case '\n': sb.Append("\\n"); break;
					case '\r': sb.Append("\\r"); break;
					case '\t': sb.Append("\\t"); break;
					default:
						if (c < ' ')
						{
							sb.Append("\\u").Append(((int)c).ToString("x4"));
						}
						else
						{
							sb.Append(c);
						}
						break;
				}
			}
			sb.Append('"');
		}

		class Parser
		{
			readonly string text;
			int pos;

			public Parser(string text)
			{
				this.text = text;
			}

			public bool AtEnd
			{
				get { return pos >= text.Length; }
			}

			public void SkipSpace()
			{
				while (pos < text.Length && char.IsWhiteSpace(text[pos]))
				{
					pos++;
				}
			}

			char Next()
			{
				if (pos >= text.Length)
				{
					throw new FormatException("Unexpected end of JSON");
				}
				return text[pos++];
			}

			void Expect(string word)
			{
				if (string.CompareOrdinal(text, pos, word, 0, word.Length) != 0)
				{
					throw new FormatException("Bad JSON at " + pos);
				}
				pos += word.Length;
			}

			public object ReadValue()
			{
				SkipSpace();
				if (AtEnd)
				{
					throw new FormatException("Unexpected end of JSON");
				}
				char c = text[pos];
				switch (c)
				{
					case '{': return ReadObject();
					case '[': return ReadArray();
					case '"': return ReadString();
					case 't': Expect("true"); return true;
					case 'f': Expect("false"); return false;
					case 'n': Expect("null"); return null;
					default:
						if (c == '-' || char.IsDigit(c))
						{
							return ReadNumber();
						}
						throw new FormatException("Bad JSON at " + pos);
				}
			}

			Dictionary<string, object> ReadObject()
			{
				Dictionary<string, object> dict = new Dictionary<string, object>();
				pos++;
				SkipSpace();
				if (!AtEnd && text[pos] == '}')
				{
					pos++;
					return dict;
				}
				while (true)
				{
					SkipSpace();
					if (AtEnd || text[pos] != '"')
					{
						throw new FormatException("Expected a key at " + pos);
					}
					string key = ReadString();
					SkipSpace();
					if (Next() != ':')
					{
						throw new FormatException("Expected ':' at " + pos);
					}
					dict[key] = ReadValue();
					SkipSpace();
					char c = Next();
					if (c == '}')
					{
						return dict;
					}
					if (c != ',')
					{
						throw new FormatException("Expected ',' or '}' at " + pos);
					}
				}
			}

			List<object> ReadArray()
			{
				List<object> list = new List<object>();
				pos++;
				SkipSpace();
				if (!AtEnd && text[pos] == ']')
				{
					pos++;
					return list;
				}
				while (true)
				{
					list.Add(ReadValue());
					SkipSpace();
					char c = Next();
					if (c == ']')
					{
						return list;
					}
					if (c != ',')
					{
						throw new FormatException("Expected ',' or ']' at " + pos);
					}
				}
			}

			string ReadString()
			{
				StringBuilder sb = new StringBuilder();
				pos++;
				while (true)
				{
					char c = Next();
					if (c == '"')
					{
						return sb.ToString();
					}
					if (c != '\\')
					{
						sb.Append(c);
						continue;
					}
					char e = Next();
					switch (e)
					{
						case '"': case '\\': case '/': sb.Append(e); break;
						case 'b': sb.Append('\b'); break;
						case 'f': sb.Append('\f'); break;
						case 'n': sb.Append('\n'); break;
						case 'r': sb.Append('\r'); break;
						case 't': sb.Append('\t'); break;
						case 'u':
							if (pos + 4 > text.Length)
							{
								throw new FormatException("Bad escape at " + pos);
							}
							sb.Append((char)int.Parse(text.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
							pos += 4;
							break;
						default:
							throw new FormatException("Bad escape at " + pos);
					}
				}
			}

			object ReadNumber()
			{
				int start = pos;
				bool isWhole = true;
				while (pos < text.Length && "+-0123456789.eE".IndexOf(text[pos]) >= 0)
				{
					if (text[pos] == '.' || text[pos] == 'e' || text[pos] == 'E')
					{
						isWhole = false;
					}
					pos++;
				}
				string number = text.Substring(start, pos - start);
				long whole;
				if (isWhole && long.TryParse(number, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out whole))
				{
					return whole;
				}
				double real;
				if (double.TryParse(number, NumberStyles.Float, CultureInfo.InvariantCulture, out real))
				{
					return real;
				}
				throw new FormatException("Bad number at " + start);
			}
		}
	}
}
