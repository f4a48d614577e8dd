/*
 * Creates POP3 protocol handlers for a listener. Every handler it returns shares the one user
 * database and mail store factory given to the constructor.
 */
using SolnoRix.Client.MailServer.Data;
using SolnoRix.Client.MailServer.EmailStorage;
using SolnoRix.Network.Protocol;

namespace SolnoRix.Client.MailServer.Pop3
{
    internal class Pop3ServerProtocolHandlerFactory : IProtocolHandlerFactory
    {
        private readonly IUserDatabase _userAuthentication;
        private readonly IMailStoreFactory _mailStoreFactory;

        internal Pop3ServerProtocolHandlerFactory(IUserDatabase userAuthentication, IMailStoreFactory mailStoreFactory)
        {
            _userAuthentication = userAuthentication;
            _mailStoreFactory = mailStoreFactory;
        }

        /// <summary>
        /// Each call builds a separate handler, so no POP3 session state is shared between the
        /// handlers it returns.
        /// </summary>
        public IProtocolHandler GetProtocolHandler()
        {
            return new Pop3ServerProtocolHandler(_userAuthentication, _mailStoreFactory);
        }
    }
}
