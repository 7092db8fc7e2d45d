/*
 * Provides the LevelProgress leaderboard request builders, one over LeaderboardDataRequest and one
 * over AroundMeLeaderboardRequest. Each constructor fixes the leaderboard short code, and the
 * setters add optional query attributes and return the builder for chaining. BuildResponse wraps
 * the reply in the LevelProgress response types, whose entries expose level, mode, score and
 * stars.
 */
using GameSparks.Core;
using GameSparks.Api.Responses;

namespace GameSparks.Api.Requests
{
	public class LeaderboardDataRequest_LevelProgress : GSTypedRequest<LeaderboardDataRequest_LevelProgress, LeaderboardDataResponse_LevelProgress>
	{
		public LeaderboardDataRequest_LevelProgress() : base("LeaderboardDataRequest"){
			// The short code is set before any setter runs and none of the setters writes it, so
			// every instance reads LevelProgress.
			request.AddString("leaderboardShortCode", "LevelProgress");
		}
		
		/// <summary>
		/// Returns the LevelProgress-specific response so its entries can be read through the
		/// LevelNumber, Mode, Score and Stars accessors.
		/// </summary>
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new LeaderboardDataResponse_LevelProgress(response);
		}
		
		/// <summary>
		/// Only this request kind takes a challenge instance id; the around-me builder below has no
		/// such setter.
		/// </summary>
		public LeaderboardDataRequest_LevelProgress SetChallengeInstanceId(string challengeInstanceId)
		{
			request.AddString("challengeInstanceId", challengeInstanceId);
			return this;
		}
		public LeaderboardDataRequest_LevelProgress SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		public LeaderboardDataRequest_LevelProgress SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		public LeaderboardDataRequest_LevelProgress SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		public LeaderboardDataRequest_LevelProgress SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		/// <summary>
		/// offset is a long passed through unchecked, so a value such as -1 is sent as is.
		/// </summary>
		public LeaderboardDataRequest_LevelProgress SetOffset(long offset)
		{
			request.AddNumber("offset", offset);
			return this;
		}
		public LeaderboardDataRequest_LevelProgress SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		public LeaderboardDataRequest_LevelProgress SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		public LeaderboardDataRequest_LevelProgress SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}

	/// <summary>
	/// This is the around-me counterpart; it shares the short code and filters but has no offset
	/// setter.
	/// </summary>
	public class AroundMeLeaderboardRequest_LevelProgress : GSTypedRequest<AroundMeLeaderboardRequest_LevelProgress, AroundMeLeaderboardResponse_LevelProgress>
	{
		public AroundMeLeaderboardRequest_LevelProgress() : base("AroundMeLeaderboardRequest"){
			request.AddString("leaderboardShortCode", "LevelProgress");
		}
		
		protected override GSTypedResponse BuildResponse(GSObject response)
		{
			return new AroundMeLeaderboardResponse_LevelProgress(response);
		}
		
		public AroundMeLeaderboardRequest_LevelProgress SetEntryCount(long entryCount)
		{
			request.AddNumber("entryCount", entryCount);
			return this;
		}
		public AroundMeLeaderboardRequest_LevelProgress SetFriendIds(System.Collections.Generic.List<string> friendIds)
		{
			request.AddStringList("friendIds", friendIds);
			return this;
		}
		public AroundMeLeaderboardRequest_LevelProgress SetIncludeFirst(long includeFirst)
		{
			request.AddNumber("includeFirst", includeFirst);
			return this;
		}
		public AroundMeLeaderboardRequest_LevelProgress SetIncludeLast(long includeLast)
		{
			request.AddNumber("includeLast", includeLast);
			return this;
		}
		/// <summary>
		/// social is a bool, so it is sent as a boolean attribute rather than as a number or
		/// string.
		/// </summary>
		public AroundMeLeaderboardRequest_LevelProgress SetSocial(bool social)
		{
			request.AddBoolean("social", social);
			return this;
		}
		public AroundMeLeaderboardRequest_LevelProgress SetTeamIds(System.Collections.Generic.List<string> teamIds)
		{
			request.AddStringList("teamIds", teamIds);
			return this;
		}
		/// <summary>
		/// Team types go in as a string list, the same shape as friendIds and teamIds.
		/// </summary>
		public AroundMeLeaderboardRequest_LevelProgress SetTeamTypes(System.Collections.Generic.List<string> teamTypes)
		{
			request.AddStringList("teamTypes", teamTypes);
			return this;
		}
	}


}
