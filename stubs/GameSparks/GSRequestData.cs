// Stands in for the GameSparks SDK's GSRequestData: GSData with chainable adders for building requests.
using System.Collections.Generic;

namespace GameSparks.Core
{
	public class GSRequestData : GSData
	{
		public GSRequestData()
		{
		}

		public GSRequestData(IDictionary<string, object> values) : base(values)
		{
		}

		public GSRequestData AddString(string key, string value)
		{
			Set(key, value);
			return this;
		}

		public GSRequestData AddNumber(string key, long value)
		{
			Set(key, value);
			return this;
		}

		public GSRequestData AddBoolean(string key, bool value)
		{
			Set(key, value);
			return this;
		}

		public GSRequestData AddObject(string key, GSData value)
		{
			Set(key, value);
			return this;
		}

		public GSRequestData AddStringList(string key, List<string> value)
		{
			Set(key, value);
			return this;
		}
	}
}
