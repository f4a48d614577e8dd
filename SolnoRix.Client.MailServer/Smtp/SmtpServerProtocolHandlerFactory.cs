/*
 * Creates SMTP protocol handlers for a listener. Every handler it returns shares the user database
 * and mail store factory given to the constructor.
 */
using SolnoRix.Client.MailServer.Data;
using SolnoRix.Client.MailServer.EmailStorage;
using SolnoRix.Network.Protocol;

namespace SolnoRix.Client.MailServer.Smtp
{
    internal class SmtpServerProtocolHandlerFactory : IProtocolHandlerFactory
    {
        private readonly IUserDatabase _userAuthentication;
        private readonly IMailStoreFactory _mailStoreFactory;

        internal SmtpServerProtocolHandlerFactory(IUserDatabase userAuthentication, IMailStoreFactory mailStoreFactory)
        {
            _userAuthentication = userAuthentication;
            _mailStoreFactory = mailStoreFactory;
        }

        /// <summary>
        /// Each call returns a new handler with its own transaction state and its 220 greeting
        /// already queued.
        /// </summary>
        public IProtocolHandler GetProtocolHandler()
        {
            return new SmtpServerProtocolHandler(_userAuthentication, _mailStoreFactory);
        }
    }
}
