// Stands in for the GameSparks SDK's IGameSparksWebSocket platform interface (no members are called).
namespace GameSparks
{
	public interface IGameSparksWebSocket
	{
	}
}
