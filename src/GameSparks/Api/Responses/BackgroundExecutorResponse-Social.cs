/*
 * Wraps LevelProgress leaderboard replies in typed accessors. The entry class reads LevelNumber,
 * Mode, Score and Stars from one row. Both response classes turn the data, first and last object
 * lists into sequences of those entries by pairing each list with a factory that wraps every item
 * in a new entry.
 */
using GameSparks.Core;

namespace GameSparks.Api.Responses{
	public class _LeaderboardEntry_LevelProgress : LeaderboardDataResponse._LeaderboardData
	{
		public _LeaderboardEntry_LevelProgress(GSData data) : base(data){}
		public long? LevelNumber { 
			get{return response.GetNumber("LevelNumber");}
		}


		public string Mode { 
			get{return response.GetString("Mode");}
		}


		/// <summary>
		/// Score and Stars come back as long?, so summing stars over rows needs a null check or a
		/// default, for example s.Stars ?? 0.
		/// </summary>
		public long? Score { 
			get{return response.GetNumber("Score");}
		}


		public long? Stars { 
			get{return response.GetNumber("Stars");}
		}

	}

	public class LeaderboardDataResponse_LevelProgress : LeaderboardDataResponse
	{
		public LeaderboardDataResponse_LevelProgress(GSData data) : base(data){}

		public GSEnumerable<_LeaderboardEntry_LevelProgress> Data_LevelProgress{
			// A new GSEnumerable is built on every read, so two reads give two separate wrappers
			// over the same "data" list.
			get{return new GSEnumerable<_LeaderboardEntry_LevelProgress>(response.GetObjectList("data"), (data) => { return new _LeaderboardEntry_LevelProgress(data); });}
		}

		public GSEnumerable<_LeaderboardEntry_LevelProgress> First_LevelProgress {
			get{return new GSEnumerable<_LeaderboardEntry_LevelProgress>(response.GetObjectList("first"), (data) => { return new _LeaderboardEntry_LevelProgress(data); });}
		}

		public GSEnumerable<_LeaderboardEntry_LevelProgress> Last_LevelProgress {
			get{return new GSEnumerable<_LeaderboardEntry_LevelProgress>(response.GetObjectList("last"), (data) => { return new _LeaderboardEntry_LevelProgress(data); });}
		}
	}
	/// <summary>
	/// This around-me reply has the same accessors and keys as
	/// LeaderboardDataResponse_LevelProgress.
	/// </summary>
	public class AroundMeLeaderboardResponse_LevelProgress : AroundMeLeaderboardResponse
	{
		public AroundMeLeaderboardResponse_LevelProgress(GSData data) : base(data){}

		public GSEnumerable<_LeaderboardEntry_LevelProgress> Data_LevelProgress{
			get{return new GSEnumerable<_LeaderboardEntry_LevelProgress>(response.GetObjectList("data"), (data) => { return new _LeaderboardEntry_LevelProgress(data); });}
		}

		public GSEnumerable<_LeaderboardEntry_LevelProgress> First_LevelProgress {
			get{return new GSEnumerable<_LeaderboardEntry_LevelProgress>(response.GetObjectList("first"), (data) => { return new _LeaderboardEntry_LevelProgress(data); });}
		}

		public GSEnumerable<_LeaderboardEntry_LevelProgress> Last_LevelProgress {
			get{return new GSEnumerable<_LeaderboardEntry_LevelProgress>(response.GetObjectList("last"), (data) => { return new _LeaderboardEntry_LevelProgress(data); });}
		}
	}
}
