/*
 * Declares the storage contract for user accounts: lookup by name or email address, saving,
 * deleting, listing and validity checks.
 */
using System.Collections.Generic;

namespace SolnoRix.Client.MailServer.Data
{
    public interface IUserDatabase
    {
        void DeleteUser(string userName);
    
        UserAccount GetUser(string userName);

        UserAccount GetUserByEmailAddress(string emailAddress);

        void SaveUser(UserAccount userAccount);
        IList<UserAccount> ListUserAccounts();

        bool IsValidEmailAddress(string emailAddress);
  
        bool IsValidUserName(string userName);

        /// <summary>
        /// Beyond a yes or no, a credential check hands back the account's email address through
        /// the out parameter.
        /// </summary>
        bool IsValidUser(string userName, string password, out string emailAddress);
    }
}
