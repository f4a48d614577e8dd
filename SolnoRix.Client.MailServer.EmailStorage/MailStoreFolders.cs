/*
 * Works out a user's mail paths as root/safe-folder-name/Inbox, Outbox and SentItems and creates
 * any that are missing. The user folder name comes from FileUtility.GetSafeFolderName, so the path
 * does not use the raw address. Because creation happens in the constructor, building a MailStore
 * always touches the disk and can fail with IO errors. The parent folder is created before its
 * three subfolders. Later code can therefore assume all four directories exist unless they are
 * removed afterwards, for example by DeleteUserMailStore.
 */
using System.IO;
using SolnoRix.Utility;

namespace SolnoRix.Client.MailServer.EmailStorage
{

    public class MailStoreFolders
    {
        
        private const string InboxFolderName = "Inbox";
        private const string OutboxFolderName = "Outbox";
        private const string SentItemsFolderName = "SentItems";
        private readonly DirectoryInfo _userMailDirectory;
        private readonly DirectoryInfo _userInboxDirectory;
        private readonly DirectoryInfo _userOutboxDirectory;
        private readonly DirectoryInfo _userSentItemsDirectory;

        public MailStoreFolders(string userEmailAddress, DirectoryInfo mailStoreRoot)
        {

            var dir = Path.Combine(mailStoreRoot.FullName, FileUtility.GetSafeFolderName(userEmailAddress));
            _userMailDirectory = new DirectoryInfo(dir);

            dir = Path.Combine(_userMailDirectory.FullName, InboxFolderName);
            _userInboxDirectory = new DirectoryInfo(dir);

            dir = Path.Combine(_userMailDirectory.FullName, OutboxFolderName);
            _userOutboxDirectory = new DirectoryInfo(dir);

            dir = Path.Combine(_userMailDirectory.FullName, SentItemsFolderName);
            _userSentItemsDirectory = new DirectoryInfo(dir);

            CreateDirectories();
        }
        
        private void CreateDirectories()
        {
            CreateDirectory(_userMailDirectory);
            CreateDirectory(_userInboxDirectory);
            CreateDirectory(_userOutboxDirectory);
            CreateDirectory(_userSentItemsDirectory);
        }

        /// <summary>
        /// Refresh before checking Exists, since DirectoryInfo may hold stale state. Refresh again
        /// after Create so later Exists reads are true.
        /// </summary>
        private void CreateDirectory(DirectoryInfo di)
        {
            di.Refresh();
            if (!di.Exists)
            {
                di.Create();
                di.Refresh();
            }
        }


        public DirectoryInfo UserMailDirectory
        {
            get { return _userMailDirectory; }
        }

        public DirectoryInfo Inbox
        {
            get { return _userInboxDirectory; }
        }

        public DirectoryInfo Outbox
        {
            get { return _userOutboxDirectory; }
        }

        public DirectoryInfo SentItems
        {
            get { return _userSentItemsDirectory; }
        }

    }
}
