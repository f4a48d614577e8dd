/*
 * Creates a MailStore for each requested user, all under the one root directory given at
 * construction. Each call returns a new instance, which also ensures that user's folders exist.
 */
using System.IO;

namespace SolnoRix.Client.MailServer.EmailStorage
{
    public class MailStoreFactory : IMailStoreFactory
    {
        private readonly DirectoryInfo _mailStoreRoot;

        public MailStoreFactory(DirectoryInfo mailStoreRoot)
        {
            _mailStoreRoot = mailStoreRoot;
        }

        #region Implementation of IMailStoreFactory

        public IMailStore GetUserMailStore(string userEmailAddress)
        {
            return new MailStore(userEmailAddress, _mailStoreRoot);
        }

        #endregion
    }
}
