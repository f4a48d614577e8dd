/*
 * Supplies one protocol handler per accepted connection to the listener.
 */
namespace SolnoRix.Network.Protocol
{
    public interface IProtocolHandlerFactory
    {
        IProtocolHandler GetProtocolHandler();
    }
}
