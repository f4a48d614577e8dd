/*
 * Handles one user's mail as files in the Inbox, Outbox and SentItems folders that
 * MailStoreFolders creates on construction. Inbound and outbound streams are written to new
 * uniquely named files. Folder listings and counts are read from disk on every access and never
 * cached. MailDrop gives a numbered snapshot of the Inbox whose items delete their own files when
 * marked and updated. Sent mail is moved from wherever it sits into SentItems and pruned by age.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SolnoRix.Email;
using SolnoRix.Utility;
using NLog;

namespace SolnoRix.Client.MailServer.EmailStorage
{
    public class MailStore : IMailStore
    {

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly MailStoreFolders _emailFolders;

        public MailStore(string userEmailAddress, DirectoryInfo mailStoreRoot)
        {
            UserEmailAddress = userEmailAddress;
            _emailFolders = new MailStoreFolders(UserEmailAddress, mailStoreRoot);
        }

        #region Implementation of IMailStore

        public string UserEmailAddress { get; private set; }

        public MailStoreFolders MailStoreFolders
        {
            get { return _emailFolders; }
        }

        /// <summary>
        /// Every read rescans the Inbox and builds a new dictionary. Deleted flags set on one
        /// snapshot are therefore not seen in another, and Update must be called on the same items
        /// that were flagged. Numbers start at 1 and follow the order GetFiles returns, so three
        /// files get keys 1, 2 and 3.
        /// </summary>
        public Dictionary<int, IMailDropItem> MailDrop
        {
            get
            {
                var mailDrop = new Dictionary<int, IMailDropItem>();
                Logger.Info("Loading email for: {0} from: {1}", UserEmailAddress, _emailFolders.Inbox.FullName);
                int messageNumber = 0;
                foreach (var emailFile in InboxEmails)
                {
                    messageNumber++;
                    mailDrop.Add(messageNumber, new MailDropItem(messageNumber, emailFile));
                }
                Logger.Info("{0} has {1} emails in the drop", UserEmailAddress, mailDrop.Count);
                return mailDrop;
            }
        }

        public FileInfo[] InboxEmails
        {
            get
            {
                return _emailFolders.Inbox.GetFiles(EmailFileName.EmailFileSpec, SearchOption.TopDirectoryOnly);
            }
        }

        public int InboxEmailCount
        {
            get { return InboxEmails.Length; }
        }

        public FileInfo[] OutboxEmails
        {
            get
            {
                return _emailFolders.Outbox.GetFiles(EmailFileName.EmailFileSpec, SearchOption.TopDirectoryOnly);
            }
        }

        public int OutboxEmailCount
        {
            get { return OutboxEmails.Length; }
        }

        public FileInfo[] SentItemsEmails
        {
            get
            {
                return _emailFolders.SentItems.GetFiles(EmailFileName.EmailFileSpec, SearchOption.TopDirectoryOnly);
            }
        }

        public int SentItemsEmailCount
        {
            get { return SentItemsEmails.Length; }
        }

        /// <summary>
        /// Any file in SentItems with the same name is deleted first so the move replaces it
        /// instead of failing. Both FileInfo objects are refreshed afterwards so their cached state
        /// matches the disk.
        /// </summary>
        public FileInfo MoveEmailToSentItems(FileInfo emailFile)
        {
            var newFile = new FileInfo(Path.Combine(_emailFolders.SentItems.FullName, emailFile.Name));
            newFile.Refresh();
            if(newFile.Exists)
            {
                newFile.Delete();
            }
            newFile.Refresh();
            emailFile.MoveTo(newFile.FullName);
            emailFile.Refresh();
            newFile.Refresh();
            return newFile;
        }

        public void DeleteOldSentItems()
        {
            foreach(var fileInfo in SentItemsEmails)
            {
                // The age test uses file creation time against the local clock, so a file created
                // 31 days ago is removed and one created 29 days ago is kept.
                if(fileInfo.CreationTime < DateTime.Now.AddDays(-30))
                {
                    Logger.Info("Deleting old sent item: {0} for user: {1}", fileInfo.Name, UserEmailAddress);
                    // A failed delete is logged and skipped so the remaining old items are still
                    // processed.
                    try
                    {
                        fileInfo.Delete();
                    }
                    catch (Exception ex)
                    {
                        Logger.Error(ex, "Error deleteing old sent item.");
                    }
                }
            }
        }

        public string StoreInboundEmail(StreamReader emailStream)
        {
            Logger.Info("Storing incoming email for: {0}", UserEmailAddress);
            return StoreEmailFile(_emailFolders.Inbox, emailStream);
        }

        public string StoreInboundEmail(FileInfo emailFile)
        {
            Logger.Info("Storing incoming email for: {0}", UserEmailAddress);
            // CopyTo is called without overwrite, so it throws if the Inbox already holds a file
            // of that name. The original file is left in place.
            return emailFile.CopyTo(Path.Combine(_emailFolders.Inbox.FullName, emailFile.Name)).FullName;
        }

        public string StoreOutboundEmail(StreamReader emailStream)
        {
            Logger.Info("Storing outbound email from: {0}", UserEmailAddress);
            return StoreEmailFile(_emailFolders.Outbox, emailStream);
        }

        public void DeleteUserMailStore()
        {
            Logger.Info("Deleting user's mail store: {0}", _emailFolders.UserMailDirectory.FullName);
            if (Directory.Exists(_emailFolders.UserMailDirectory.FullName))
            {
                Directory.Delete(_emailFolders.UserMailDirectory.FullName, true);
            }
        }

        #endregion

        /// <summary>
        /// Writes a stream to a newly named file in the given folder and returns its full path. The
        /// whole stream is read into memory, then encoded as Latin-1.
        /// </summary>
        private string StoreEmailFile(DirectoryInfo folder, StreamReader emailStream)
        {
            var fileName = EmailFileName.GetNewUniqueEmailFileName();
            var newEmail = new FileInfo(Path.Combine(folder.FullName, fileName));
            Logger.Info("Storing email file: {0} ", newEmail.FullName);

            using(var sw = new StreamWriter(newEmail.OpenWrite(), TextEncodingUtility.Latin1))
            {
                sw.Write(emailStream.ReadToEnd());
            }

            // Refresh so Length reports the bytes just written rather than stale cached state.
            newEmail.Refresh();
            Logger.Info("Email file: {0} Size: {1} Bytes", newEmail.Name, newEmail.Length);
            return newEmail.FullName;
        }

    }
}
