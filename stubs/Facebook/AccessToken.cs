// Stands in for Facebook.Unity.AccessToken (the signed-in user's token in the Facebook SDK for Unity).
namespace Facebook.Unity
{
	public class AccessToken
	{
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string UserId { get; private set; }
		public string TokenString { get; private set; }

		internal AccessToken(string userId, string tokenString)
		{
			UserId = userId;
			TokenString = tokenString;
		}
	}
}
