/*
 * Exposes a mail file through IMailItem, using the file name as the id and reading the file's
 * contents and length from disk.
 */
using System.IO;

namespace SolnoRix.Client.MailServer.EmailStorage
{
    public class MailItem : IMailItem
    {

        private FileInfo EmailFileInfo { get; set; }

        public MailItem(FileInfo emailFile)
        {
            EmailFileInfo = emailFile;
            Id = emailFile.Name;
        }
        
        #region Implementation of IMailItem

        /// <summary>
        /// Each access reads the whole file again, so repeated calls cost a full read every time
        /// and fail if the file has since been deleted.
        /// </summary>
        public byte[] EmailData
        {
            get
            {
                return File.ReadAllBytes(EmailFileInfo.FullName);
            }
        }     

        public long Size
        {
            get { return EmailFileInfo.Length; }
        }

        public string Id { get; private set; }
                

        #endregion

    }
}
