/*
 * Handles the file side of outbound mail transfer: queuing a message by renaming it uniquely and
 * zipping it into the transfer-out folder, and listing, holding, releasing, deleting, slimming or
 * forwarding queued zips by file name. Hold and release only swap the file extension in place, so
 * the same file moves between the two listings. Every per-file operation first resolves the name
 * inside the transfer-out folder and throws ArgumentException if it is not there.
 */
using System;
using System.IO;
using System.Text;
using SolnoRix.Client.MailServer.Configuration;
using SolnoRix.Client.MailServer.EmailStorage;
using SolnoRix.Email;
using SolnoRix.EmailTransfer.Interface.DTO;
using SolnoRix.Zip;
using NLog;

namespace SolnoRix.Client.MailServer.Transfer
{
    internal class EmailTransferQueue
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Source of the inbound, outbound and mail store folder paths used by every method.
        /// </summary>
        private readonly MailServerDataFolder _applicationDataFolder;

        public EmailTransferQueue()
        {
            _applicationDataFolder = new MailServerDataFolder();
        }

        /// <summary>
        /// Refresh loads the file's current attributes now, so Exists and Length reflect the disk
        /// at the time of the call.
        /// </summary>
        public FileInfo GetInboundEmailFileInfo(string fileName)
        {
            FileInfo emailFile = new FileInfo(Path.Combine(_applicationDataFolder.TransferInDirectory.FullName, fileName));
            emailFile.Refresh();
            return emailFile;
        }

        /// <summary>
        /// Renames the source file in its own folder first, so the zip built from it carries the
        /// new unique name; returns the zip in the transfer-out folder.
        /// </summary>
        public FileInfo AddEmailToOutboundQueue(FileInfo emailFile)
        {
            string newFileName = EmailFileName.GetNewUniqueEmailFileName();

            // A null DirectoryName falls back to an empty folder part, making the new name
            // relative.
            emailFile.MoveTo(Path.Combine(emailFile.DirectoryName ?? string.Empty, newFileName));

            FileInfo compressedFile = ZipEmailFileUtility.ZipEmailFile(emailFile, _applicationDataFolder.TransferOutDirectory.FullName);

            Logger.Info(string.Format("Compressed file: {0} size: {1} bytes", compressedFile.FullName, compressedFile.Length));

            return compressedFile;
        }

        /// <summary>
        /// Lists only top-level files matching the compressed spec; the log line names the folder
        /// being read.
        /// </summary>
        public FileInfo[] OutboundEmails
        {
            get
            {
                Logger.Info(string.Format("Reading outbound emails from: {0}", _applicationDataFolder.TransferOutDirectory));
                return _applicationDataFolder.TransferOutDirectory.GetFiles(EmailFileName.CompressedEmailFileSpec, SearchOption.TopDirectoryOnly);
            }
        }

        /// <summary>
        /// Same folder as OutboundEmails but filtered by the on-hold spec.
        /// </summary>
        public FileInfo[] OutboundEmailsOnHold
        {
            get
            {
                Logger.Info(string.Format("Reading outbound emails on 'Hold' from: {0}", _applicationDataFolder.TransferOutDirectory));
                return _applicationDataFolder.TransferOutDirectory.GetFiles(EmailFileName.OnHoldEmailFileSpec, SearchOption.TopDirectoryOnly);
            }
        }

        public void HoldOutboundEmail(string emailFileName)
        {
            Logger.Info(string.Format("Placing email: {0} 'On Hold'", emailFileName));

            FileInfo emailFile = new FileInfo(Path.Combine(_applicationDataFolder.TransferOutDirectory.FullName, emailFileName));
            if (!emailFile.Exists)
            {
                throw new ArgumentException("Email file does not exist in the outbound message queue");
            }

            // Swaps the current extension text in the name for the on-hold extension; the file
            // stays in the transfer-out folder.
            string holdingFileName = emailFile.Name.Replace(emailFile.Extension, EmailFileName.OnHoldEmailFileExtension);

            emailFile.MoveTo(Path.Combine(_applicationDataFolder.TransferOutDirectory.FullName, holdingFileName));
        }

        public void ReleaseOutboundEmail(string emailFileName)
        {
            Logger.Info(string.Format("Releasing 'On Hold' email: {0}", emailFileName));

            FileInfo emailFile = new FileInfo(Path.Combine(_applicationDataFolder.TransferOutDirectory.FullName, emailFileName));
            if (!emailFile.Exists)
            {
                throw new ArgumentException("Email file does not exist in the outbound message queue");
            }

            // The reverse of HoldOutboundEmail: the name gets the compressed extension back so
            // OutboundEmails picks it up.
            string releasedFileName = emailFile.Name.Replace(emailFile.Extension, EmailFileName.CompressedEmailFileExtension);

            emailFile.MoveTo(Path.Combine(_applicationDataFolder.TransferOutDirectory.FullName, releasedFileName));
        }

        public void DeleteOutboundEmail(string emailFileName)
        {
            Logger.Info(string.Format("Deleting outbound email from the queue: {0}", emailFileName));

            FileInfo emailFile = new FileInfo(Path.Combine(_applicationDataFolder.TransferOutDirectory.FullName, emailFileName));
            if (!emailFile.Exists)
            {
                throw new ArgumentException("Email file does not exist in the outbound message queue");
            }

            emailFile.Delete();
        }

        /// <summary>
        /// Replaces a queued zip with a text-only copy: parse the zip, write the slim message under
        /// a new unique name, delete the original zip, zip the slim file, then delete the unzipped
        /// slim file.
        /// </summary>
        public EmailFileDTO StripAttachmentsFromOutboundEmail(EmailFileDTO emailFile)
        {
            FileInfo emailFileInfo = new FileInfo(Path.Combine(_applicationDataFolder.TransferOutDirectory.FullName, emailFile.FileName));
            if (!emailFileInfo.Exists)
            {
                throw new ArgumentException("Email file does not exist in the outbound message queue");
            }

            Logger.Info(string.Format("Stripping attachments from file: {0} size: {1} bytes", emailFileInfo.FullName, emailFileInfo.Length));

            Email.Email email = EmailParser.ParseZippedEmailFile(emailFileInfo);

            var skinnyEmailFile =
                new FileInfo(Path.Combine(_applicationDataFolder.TransferOutDirectory.FullName, EmailFileName.GetNewUniqueEmailFileName()));

            email.CreateTextOnlyEmlFile(skinnyEmailFile);
            emailFileInfo.Delete();

            FileInfo compressedFile = ZipEmailFileUtility.ZipEmailFile(skinnyEmailFile, _applicationDataFolder.TransferOutDirectory.FullName);

            Logger.Info(string.Format("Compressed file: {0} size: {1} bytes", compressedFile.FullName, compressedFile.Length));

            skinnyEmailFile.Delete();

            // The returned record describes the new zip, carrying over only the user address from
            // the input.
            return new EmailFileDTO
                       {
                           FileName = compressedFile.Name,
                           FileSize = compressedFile.Length,
                           UserEmailAddress = emailFile.UserEmailAddress
                       };
        }

        /// <summary>
        /// Builds a new message to the recipient with the queued message attached, and stores it as
        /// outbound mail of the original X-Sender account; the queued zip itself is left in place.
        /// </summary>
        public void ForwardOutboundEmail(EmailFileDTO emailFile, string recipient)
        {
            FileInfo emailFileInfo = new FileInfo(Path.Combine(_applicationDataFolder.TransferOutDirectory.FullName, emailFile.FileName));
            if (!emailFileInfo.Exists)
            {
                throw new ArgumentException("Email file does not exist in the outbound message queue");
            }


            // Unzips into the transfer-out folder; this copy is both parsed and attached, and is
            // deleted at the end.
            FileInfo uncompressedFile = ZipEmailFileUtility.UnzipEmailFile(emailFileInfo, _applicationDataFolder.TransferOutDirectory.FullName);
            Logger.Debug(string.Format("Original email file: {0}", uncompressedFile.Name));

            Email.Email email = EmailParser.ParseEmailFile(uncompressedFile);

            MultiPartEmail forwardedEmail = new MultiPartEmail();
            
            forwardedEmail.XSender = email.XSender;
            forwardedEmail.From = email.From;
            // The recipient is set both as X-Receiver and as the To header of the new message.
            forwardedEmail.XReceivers.Add(recipient);
            forwardedEmail.To = recipient;
            forwardedEmail.Subject = string.Format("FW: {0}", email.Subject);

            StringBuilder emailBody = new StringBuilder("The attached message has been forwarded to you from the SolnoRix Outbound Message Queue");
            emailBody.AppendLine();
            emailBody.AppendLine();
            emailBody.AppendLine("Original Email Details:");
            emailBody.AppendLine("-----------------------");
            emailBody.AppendLine();
            emailBody.Append(string.Format("From: {0}", email.From));
            emailBody.AppendLine();
            emailBody.AppendLine();
            emailBody.Append(string.Format("To: {0}", email.To));
            emailBody.AppendLine();
            emailBody.AppendLine();
            emailBody.Append(string.Format("Date: {0}", email.Date));
            emailBody.AppendLine();
            emailBody.AppendLine();
            emailBody.Append(string.Format("Subject: {0}", email.Subject));

            forwardedEmail.Body = emailBody.ToString();
            forwardedEmail.AddAttachment(uncompressedFile);

            Logger.Debug(string.Format("Forwarding email using local account: {0}", email.XSender));

            DirectoryInfo mailstoreRootFolder = new MailServerDataFolder().MailStoreDirectory;
            // The store is opened for the original X-Sender, so the forward goes out as that local
            // account.
            IMailStore mailstore = new MailStore(email.XSender, mailstoreRootFolder);
            using (var forwardedEmailStream = forwardedEmail.GetEmailStream())
            {
                mailstore.StoreOutboundEmail(forwardedEmailStream);
            }

            // Deleted only after the forwarded message has been written to the store.
            uncompressedFile.Delete();
        }
    }
}
