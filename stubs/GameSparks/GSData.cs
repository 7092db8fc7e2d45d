// Stands in for the GameSparks SDK's GSData: JSON-like data (nested objects GSData, numbers double, booleans bool) with typed getters.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace GameSparks.Core
{
	public class GSData
	{
		readonly Dictionary<string, object> data = new Dictionary<string, object>();

		public GSData()
		{
		}

		public GSData(IDictionary<string, object> values)
		{
			if (values != null)
			{
				foreach (KeyValuePair<string, object> pair in values)
				{
					data[pair.Key] = Wrap(pair.Value);
				}
			}
		}

		// Nested dictionaries become GSData and lists List<object>, as the SDK hands them out.
		internal static object Wrap(object value)
		{
			if (value is GSData || value is string)
			{
				return value;
			}
			if (value is IDictionary<string, object> dict)
			{
				return new GSData(dict);
			}
			if (value is System.Collections.IList list)
			{
				List<object> result = new List<object>(list.Count);
				foreach (object item in list)
				{
					result.Add(Wrap(item));
				}
				return result;
			}
			return value;
		}

		public IDictionary<string, object> BaseData
		{
			get { return data; }
		}

		public string JSON
		{
			get { return GSJson.To(this); }
		}

		public bool ContainsKey(string key)
		{
			return data.ContainsKey(key);
		}

		protected internal void Set(string key, object value)
		{
			data[key] = Wrap(value);
		}

		object Get(string key)
		{
			object value;
			data.TryGetValue(key, out value);
			return value;
		}

		public string GetString(string key)
		{
			object value = Get(key);
			if (value is string || !(value is IConvertible))
			{
				return value as string;
			}
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		double? GetDoubleValue(string key)
		{
			object value = Get(key);
			switch (value)
			{
				case double d: return d;
				case long l: return l;
				case int i: return i;
				case float f: return f;
				case string s:
					double parsed;
					if (double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out parsed))
					{
						return parsed;
					}
					return null;
				default: return null;
			}
		}

		public int? GetInt(string key)
		{
			double? value = GetDoubleValue(key);
			return value == null ? (int?)null : (int)value.Value;
		}

		public long? GetLong(string key)
		{
			double? value = GetDoubleValue(key);
			return value == null ? (long?)null : (long)value.Value;
		}

		public long? GetNumber(string key)
		{
			return GetLong(key);
		}

		public float? GetFloat(string key)
		{
			double? value = GetDoubleValue(key);
			return value == null ? (float?)null : (float)value.Value;
		}

		public bool? GetBoolean(string key)
		{
			object value = Get(key);
			return value is bool b ? b : (bool?)null;
		}

		public GSData GetGSData(string key)
		{
			return Get(key) as GSData;
		}

		public List<object> GetObjectList(string key)
		{
			return Get(key) as List<object>;
		}

		public List<GSData> GetGSDataList(string key)
		{
			List<object> list = GetObjectList(key);
			if (list == null)
			{
				return null;
			}
			List<GSData> result = new List<GSData>(list.Count);
			foreach (object item in list)
			{
				if (item is GSData gs)
				{
					result.Add(gs);
				}
			}
			return result;
		}
	}
}
