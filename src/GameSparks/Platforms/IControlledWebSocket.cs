/*
 * Extends the web socket contract with methods that trigger close, open, error and message
 * handling, and with an integer SocketId.
 */
namespace GameSparks.Platforms
{
    public interface IControlledWebSocket : IGameSparksWebSocket
    {
        void TriggerOnClose();
        void TriggerOnOpen();
        void TriggerOnError(string message);
        void TriggerOnMessage(string message);

        int SocketId { get; }
    }
}
