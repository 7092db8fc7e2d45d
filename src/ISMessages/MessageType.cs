/*
 * The kinds of message players send each other through Facebook requests and the GameSparks inbox.
 * Unknown is what a message whose type can't be read gets.
 */
namespace ISMessages
{
	public enum MessageType
	{
		Unknown,
		AppInvite,
		LifeRequest,
		LifeSent,
		RoadBlockRequest,
		RoadBlockSent
	}
}
