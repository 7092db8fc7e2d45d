// Stands in for the GameSparks SDK's GSObject: the GSData a response is built from.
using System.Collections.Generic;

namespace GameSparks.Core
{
	public class GSObject : GSData
	{
		public GSObject(IDictionary<string, object> values) : base(values)
		{
		}
	}
}
