/*
 * Builds typed requests that fire named server-side events and read named leaderboards, each as a
 * fluent builder over a base request type. A constructor passes the base request name and fixes
 * the key that selects the event or leaderboard. The setter methods add further attributes to the
 * shared request object and return the same instance so calls can be chained. BuildResponse wraps
 * the raw reply in the typed response class named as the second generic argument. The LogEvent and
 * LogChallengeEvent pairs carry the same event attributes, and the challenge forms add a challenge
 * instance id.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests
{
	public class LogChallengeEventRequest_UpdateLastLevelStatus : GSTypedRequest<LogChallengeEventRequest_UpdateLastLevelStatus, LogChallengeEventResponse>
	{
		/// <summary>
		/// The event key is written first and none of the setters touches it, so every instance of
		/// this class targets the UpdateLastLevelStatus event whichever setters follow.
		/// </summary>
		public LogChallengeEventRequest_UpdateLastLevelStatus() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "UpdateLastLevelStatus");
		}
		
		/// <summary>
		/// Turns the raw reply into the challenge-event response type that matches the second
		/// generic argument; the reply is wrapped as is, without inspecting any fields.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		/// <summary>
		/// Ties the event to one challenge instance; the value is passed through unchanged, and a
		/// null or empty id is not checked here.
		/// </summary>
		public LogChallengeEventRequest_UpdateLastLevelStatus SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		/// <summary>
		/// Attribute names are passed as literal strings, so the exact spelling and case written
		/// here is what the request carries.
		/// </summary>
		public LogChallengeEventRequest_UpdateLastLevelStatus Set_Mode( string value )
		{
			request.AddString( "Mode", value );
			return this;
		}
		/// <summary>
		/// Numeric attributes are stored as long; an int argument widens implicitly, so level 12 is
		/// sent as 12L.
		/// </summary>
		public LogChallengeEventRequest_UpdateLastLevelStatus Set_LevelNumber( long value )
		{
			request.AddNumber( "LevelNumber", value );
			return this;
		}
		public LogChallengeEventRequest_UpdateLastLevelStatus Set_NumFails( long value )
		{
			request.AddNumber( "NumFails", value );
			return this;
		}
		/// <summary>
		/// LevelsVersion is sent as a string, not a number, so a value such as "1.2" goes through
		/// unchanged.
		/// </summary>
		public LogChallengeEventRequest_UpdateLastLevelStatus Set_LevelsVersion( string value )
		{
			request.AddString( "LevelsVersion", value );
			return this;
		}
	}

	/// <summary>
	/// This is the plain-event counterpart with no challenge id; its reply is built as
	/// LogEventResponse rather than the challenge variant.
	/// </summary>
	public class LogEventRequest_UpdateMiscData : GSTypedRequest<LogEventRequest_UpdateMiscData, LogEventResponse>
	{
		public LogEventRequest_UpdateMiscData() : base("LogEventRequest"){
			request.AddString("eventKey", "UpdateMiscData");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		/// <summary>
		/// Adds a nested object rather than a scalar, so the whole GSData tree is sent under the
		/// single UserInfo attribute.
		/// </summary>
		public LogEventRequest_UpdateMiscData Set_UserInfo( GSData value )
		{
			request.AddObject( "UserInfo", value );
			return this;
		}
	}

	/// <summary>
	/// Uses the same event key as LogEventRequest_UpdateMiscData but is sent as a challenge event,
	/// so it also takes a challenge instance id.
	/// </summary>
	public class LogChallengeEventRequest_UpdateMiscData : GSTypedRequest<LogChallengeEventRequest_UpdateMiscData, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UpdateMiscData() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "UpdateMiscData");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		public LogChallengeEventRequest_UpdateMiscData SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_UpdateMiscData Set_UserInfo( GSData value )
		{
			request.AddObject( "UserInfo", value );
			return this;
		}
	}

	/// <summary>
	/// BAmount is a long, so a count such as 3 is sent as a number, while BName and DataVersion go
	/// as strings.
	/// </summary>
	public class LogEventRequest_UseBooster : GSTypedRequest<LogEventRequest_UseBooster, LogEventResponse>
	{
		public LogEventRequest_UseBooster() : base("LogEventRequest"){
			request.AddString("eventKey", "UseBooster");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		public LogEventRequest_UseBooster Set_DataVersion( string value )
		{
			request.AddString( "DataVersion", value );
			return this;
		}
		public LogEventRequest_UseBooster Set_BName( string value )
		{
			request.AddString( "BName", value );
			return this;
		}
		public LogEventRequest_UseBooster Set_BAmount( long value )
		{
			request.AddNumber( "BAmount", value );
			return this;
		}
	}

	/// <summary>
	/// This is the challenge form of UseBooster; apart from the extra challenge id, it writes the
	/// same three attributes under the same names.
	/// </summary>
	public class LogChallengeEventRequest_UseBooster : GSTypedRequest<LogChallengeEventRequest_UseBooster, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UseBooster() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "UseBooster");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		public LogChallengeEventRequest_UseBooster SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_UseBooster Set_DataVersion( string value )
		{
			request.AddString( "DataVersion", value );
			return this;
		}
		public LogChallengeEventRequest_UseBooster Set_BName( string value )
		{
			request.AddString( "BName", value );
			return this;
		}
		public LogChallengeEventRequest_UseBooster Set_BAmount( long value )
		{
			request.AddNumber( "BAmount", value );
			return this;
		}
	}

	/// <summary>
	/// UseTempVGood takes only a data version and a name; unlike UseBooster, it has no amount
	/// attribute.
	/// </summary>
	public class LogEventRequest_UseTempVGood : GSTypedRequest<LogEventRequest_UseTempVGood, LogEventResponse>
	{
		public LogEventRequest_UseTempVGood() : base("LogEventRequest"){
			request.AddString("eventKey", "UseTempVGood");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogEventResponse((GSData)response);
		}
		public LogEventRequest_UseTempVGood Set_DataVersion( string value )
		{
			request.AddString( "DataVersion", value );
			return this;
		}
		public LogEventRequest_UseTempVGood Set_TName( string value )
		{
			request.AddString( "TName", value );
			return this;
		}
	}

	/// <summary>
	/// This is the challenge form of UseTempVGood, adding the challenge instance id to the same two
	/// attributes.
	/// </summary>
	public class LogChallengeEventRequest_UseTempVGood : GSTypedRequest<LogChallengeEventRequest_UseTempVGood, LogChallengeEventResponse>
	{
		public LogChallengeEventRequest_UseTempVGood() : base("LogChallengeEventRequest"){
			request.AddString("eventKey", "UseTempVGood");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LogChallengeEventResponse((GSData)response);
		}
		public LogChallengeEventRequest_UseTempVGood SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LogChallengeEventRequest_UseTempVGood Set_DataVersion( string value )
		{
			request.AddString( "DataVersion", value );
			return this;
		}
		public LogChallengeEventRequest_UseTempVGood Set_TName( string value )
		{
			request.AddString( "TName", value );
			return this;
		}
	}

	/// <summary>
	/// Reads the HighestCompletedLevel leaderboard instead of logging an event, so the fixed key is
	/// leaderboardShortCode rather than eventKey.
	/// </summary>
	public class LeaderboardDataRequest_HighestCompletedLevel : GSTypedRequest<LeaderboardDataRequest_HighestCompletedLevel, LeaderboardDataResponse_HighestCompletedLevel>
	{
		public LeaderboardDataRequest_HighestCompletedLevel() : base("LeaderboardDataRequest"){
			request.AddString("leaderboardShortCode", "HighestCompletedLevel");
		}
		
		/// <summary>
		/// Passes the reply straight to the leaderboard-specific response, whose entry accessors
		/// read this leaderboard's Mode and LevelNumber fields.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LeaderboardDataResponse_HighestCompletedLevel(response);
		}
		
		public LeaderboardDataRequest_HighestCompletedLevel SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		/// <summary>
		/// entryCount, includeFirst, includeLast and offset are sent as longs with no range check
		/// here, so negative or zero values reach the request unchanged.
		/// </summary>
		public LeaderboardDataRequest_HighestCompletedLevel SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		/// <summary>
		/// The list is added as given; null or empty lists are not filtered out at this point.
		/// </summary>
		public LeaderboardDataRequest_HighestCompletedLevel SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		public LeaderboardDataRequest_HighestCompletedLevel SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		public LeaderboardDataRequest_HighestCompletedLevel SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		public LeaderboardDataRequest_HighestCompletedLevel SetOffset(long offset)
		{
			request.AddNumber("offset", offset);
			return this;
		}
		public LeaderboardDataRequest_HighestCompletedLevel SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		public LeaderboardDataRequest_HighestCompletedLevel SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		public LeaderboardDataRequest_HighestCompletedLevel SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}

	/// <summary>
	/// This is the around-me variant for the same leaderboard; it offers no offset or challenge id
	/// setters, only the count, filter and include options.
	/// </summary>
	public class AroundMeLeaderboardRequest_HighestCompletedLevel : GSTypedRequest<AroundMeLeaderboardRequest_HighestCompletedLevel, AroundMeLeaderboardResponse_HighestCompletedLevel>
	{
		public AroundMeLeaderboardRequest_HighestCompletedLevel() : base("AroundMeLeaderboardRequest"){
			request.AddString("leaderboardShortCode", "HighestCompletedLevel");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new AroundMeLeaderboardResponse_HighestCompletedLevel(response);
		}
		
		public AroundMeLeaderboardRequest_HighestCompletedLevel SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		public AroundMeLeaderboardRequest_HighestCompletedLevel SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		/// <summary>
		/// Uses the same numeric options as the plain leaderboard request, sent under the same
		/// attribute names.
		/// </summary>
		public AroundMeLeaderboardRequest_HighestCompletedLevel SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		public AroundMeLeaderboardRequest_HighestCompletedLevel SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		public AroundMeLeaderboardRequest_HighestCompletedLevel SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		public AroundMeLeaderboardRequest_HighestCompletedLevel SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		/// <summary>
		/// Like the other list setters, this returns the builder so filters can be chained before
		/// sending, for example SetTeamTypes(types).SetSocial(true).
		/// </summary>
		public AroundMeLeaderboardRequest_HighestCompletedLevel SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}


}
