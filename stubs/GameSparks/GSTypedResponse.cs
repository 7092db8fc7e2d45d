// Stands in for the GameSparks SDK's GSTypedResponse: typed view of an answer's data (errors, scriptData).
using System.Collections.Generic;

namespace GameSparks.Core
{
	public class GSTypedResponse
	{
		protected GSData response;

		public GSTypedResponse(GSData data)
		{
			response = data;
		}

		public bool HasErrors
		{
			get { return response.ContainsKey("error"); }
		}

		public GSData Errors
		{
			get { return response.GetGSData("error"); }
		}

		public GSData ScriptData
		{
			get { return response.GetGSData("scriptData"); }
		}

		public GSData BaseData
		{
			get { return response; }
		}

		public IDictionary<string, object> JSONData
		{
			get { return response.BaseData; }
		}

		public string JSONString
		{
			get { return response.JSON; }
		}
	}
}
