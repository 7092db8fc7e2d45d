/*
 * Wraps HighestCompletedLevel leaderboard replies in typed accessors. An entry class reads the
 * Mode string and the LevelNumber number from one leaderboard row. The two response classes expose
 * the data, first and last row lists as sequences of those entries. Each sequence is built fresh
 * on every property read by pairing the object list with a per-item factory.
 */
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
	public class _LeaderboardEntry_HighestCompletedLevel : LeaderboardDataResponse._LeaderboardData
	{
		public _LeaderboardEntry_HighestCompletedLevel(GSData data) : base(data){}
		public string Mode { 
			get{return response.GetString("Mode");}
		}


		public long? LevelNumber { 
			// Typed long?, so callers must handle a null value rather than assume a number is
			// always present.
			get{return response.GetNumber("LevelNumber");}
		}

	}

	public class LeaderboardDataResponse_HighestCompletedLevel : LeaderboardDataResponse
	{
		public LeaderboardDataResponse_HighestCompletedLevel(GSData data) : base(data){}

		/// <summary>
		/// Each read creates a new enumerable over the "data" list, so caching the result avoids
		/// rebuilding the wrapper on repeated access.
		/// </summary>
		public GSEnumerable<_LeaderboardEntry_HighestCompletedLevel> Data_HighestCompletedLevel{
			get{return new GSEnumerable<_LeaderboardEntry_HighestCompletedLevel>(response.GetObjectList("data"), (data) => { return new _LeaderboardEntry_HighestCompletedLevel(data); });}
		}

		public GSEnumerable<_LeaderboardEntry_HighestCompletedLevel> First_HighestCompletedLevel {
			get{return new GSEnumerable<_LeaderboardEntry_HighestCompletedLevel>(response.GetObjectList("first"), (data) => { return new _LeaderboardEntry_HighestCompletedLevel(data); });}
		}

		public GSEnumerable<_LeaderboardEntry_HighestCompletedLevel> Last_HighestCompletedLevel {
			get{return new GSEnumerable<_LeaderboardEntry_HighestCompletedLevel>(response.GetObjectList("last"), (data) => { return new _LeaderboardEntry_HighestCompletedLevel(data); });}
		}
	}
	/// <summary>
	/// Provides the same three accessors for the around-me reply, reading the same keys and
	/// producing the same entry type.
	/// </summary>
	public class AroundMeLeaderboardResponse_HighestCompletedLevel : AroundMeLeaderboardResponse
	{
		public AroundMeLeaderboardResponse_HighestCompletedLevel(GSData data) : base(data){}

		public GSEnumerable<_LeaderboardEntry_HighestCompletedLevel> Data_HighestCompletedLevel{
			get{return new GSEnumerable<_LeaderboardEntry_HighestCompletedLevel>(response.GetObjectList("data"), (data) => { return new _LeaderboardEntry_HighestCompletedLevel(data); });}
		}

		public GSEnumerable<_LeaderboardEntry_HighestCompletedLevel> First_HighestCompletedLevel {
			get{return new GSEnumerable<_LeaderboardEntry_HighestCompletedLevel>(response.GetObjectList("first"), (data) => { return new _LeaderboardEntry_HighestCompletedLevel(data); });}
		}

		public GSEnumerable<_LeaderboardEntry_HighestCompletedLevel> Last_HighestCompletedLevel {
			get{return new GSEnumerable<_LeaderboardEntry_HighestCompletedLevel>(response.GetObjectList("last"), (data) => { return new _LeaderboardEntry_HighestCompletedLevel(data); });}
		}
	}
}
