/*
 * Contract for one user's mail folders on disk. It stores inbound and outbound mail, lists and
 * counts each folder, moves mail to sent items, and prunes or removes the whole store.
 */
using System.Collections.Generic;
using System.IO;

namespace SolnoRix.Client.MailServer.EmailStorage
{
    public interface IMailStore
    {
        string UserEmailAddress { get; }
        MailStoreFolders MailStoreFolders { get; }
        /// <summary>
        /// Maps message numbers to drop items.
        /// </summary>
        Dictionary<int, IMailDropItem> MailDrop { get; }
        string StoreInboundEmail(StreamReader emailStream);
        string StoreInboundEmail(FileInfo emailFile);
        string StoreOutboundEmail(StreamReader emailStream);
        FileInfo[] InboxEmails { get; }
        int InboxEmailCount { get; }
        FileInfo[] OutboxEmails { get; }
        int OutboxEmailCount { get; }
        FileInfo[] SentItemsEmails { get; }
        int SentItemsEmailCount { get; }
        FileInfo MoveEmailToSentItems(FileInfo emailFile);
        void DeleteOldSentItems();
        void DeleteUserMailStore();
    }
    
}
