// Stand-in for the client-connection framework of the XPhone server host (not in the tree): a service
// object that a connected client gets is told of the client's connection (OnInit) and of its end
// (OnDispose), and reaches the client through the callback wrapper. The host creates them; without a
// host a test or caller hands in the callback object itself.
namespace CALBEREL.Atlas.Connection
{
    /// <summary>The connection of one client at the server.</summary>
    public interface IATConnectionClientControl
    {
    }

    /// <summary>Why a client's connection ended.</summary>
    public enum ATClientDisconnectReason
    {
        Closed,
        Faulted,
        Timeout
    }

    /// <summary>A service object that wants to learn of its client's connection and disconnection.</summary>
    public interface IATConnectionServerControlEvents
    {
        bool OnInit(IATConnectionClientControl a_client);

        void OnDispose(IATConnectionClientControl a_client, ATClientDisconnectReason a_reason);
    }

    /// <summary>The callback channel of a connected client.</summary>
    public class ATCallbackContractWrapper<T> where T : class
    {
        public ATCallbackContractWrapper(T a_interface)
        {
            Interface = a_interface;
        }

        public T Interface { get; private set; }
    }
}
