/*
 * Creates a new HttpServerProtocolHandler on each call, all serving the same directory, so one
 * connection's buffer and response never mix with another's.
 */
using System.IO;

namespace SolnoRix.Network.Protocol.Http
{
    public class HttpServerProtocolHandlerFactory : IProtocolHandlerFactory
    {
        private readonly DirectoryInfo _localFileStore;

        public HttpServerProtocolHandlerFactory(DirectoryInfo localFileStore)
        {
            _localFileStore = localFileStore;
        }

        public IProtocolHandler GetProtocolHandler()
        {
            return new HttpServerProtocolHandler(_localFileStore);
        }
    }
}
