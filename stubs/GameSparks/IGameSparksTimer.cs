// Stands in for the GameSparks SDK's IGameSparksTimer platform interface (no members are called).
namespace GameSparks
{
	public interface IGameSparksTimer
	{
	}
}
