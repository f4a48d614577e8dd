/*
 * Wraps one inbox file as a drop entry with a message number and a UIDL taken from its name.
 * Setting Deleted only marks the entry, and the file is removed later when Update runs.
 */
using System.IO;

namespace SolnoRix.Client.MailServer.EmailStorage
{
    public class MailDropItem : IMailDropItem
    {
        private readonly FileInfo _emailFile;
        private readonly MailItem _mailItem;

        public MailDropItem(int messageNumber, FileInfo emailFile)
        {
            MessageNumber = messageNumber;
            _emailFile = emailFile;
            _mailItem = new MailItem(emailFile);
            var name = emailFile.Name.ToLowerInvariant();
            // The UIDL is the lowercased file name cut to its first 70 characters, so an
            // 85-character name keeps only characters 1–70.
            if (name.Length > 70)
            {
                name = name.Substring(0, 70);
            }
            Uidl = name;
        }

        #region Implementation of IMailDropItem

        public int MessageNumber { get; set; }

        public bool Deleted { get; set; }

        public string Uidl { get; private set; }

        public IMailItem Mail
        {
            get { return _mailItem; }
        }

        /// <summary>
        /// Deletion is deferred, so nothing on disk changes until this is called.
        /// </summary>
        public void Update()
        {
            if (Deleted)
            {
                _emailFile.Delete();             
            }
        }

        #endregion
    }
}
