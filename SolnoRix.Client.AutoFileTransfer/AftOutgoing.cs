/*
 * Gathers files matching a pattern in a configured folder, attaches them to an email, and places
 * that email in the mail server's outbound store. After storing, it moves the sent files into a
 * Backup subfolder or deletes them. CheckForFiles is the entry point: it verifies the target
 * folder, creates Backup when archiving, and sends either one message for all matches or one
 * message per file. TargetFolder and BackupFolder return fresh DirectoryInfo objects on each
 * access, so they read the disk anew each time. Errors are logged rather than thrown, and files
 * leave the target folder only after their email has been stored.
 */
namespace SolnoRix.Client.AutoFileTransfer
{
    using System;
    using System.IO;
    using System.Text;
    using SolnoRix.Client.AutoFileTransfer.Configuration;
    using SolnoRix.Client.MailServer.Configuration;
    using SolnoRix.Client.MailServer.EmailStorage;
    using SolnoRix.Email;
    using SolnoRix.Utility;
    using NLog;

    public class AftOutgoing
    {
        /// <summary>
        /// The rule supplies folder, pattern, batch and archive flags, and the addresses, subject
        /// and message text.
        /// </summary>
        private readonly OutgoingFile _configuration;

        public AftOutgoing(OutgoingFile config)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            if (string.IsNullOrEmpty(config.folder))
            {
                throw new ArgumentException("AFT Folder cannot be empty");
            }

            _configuration = config;
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Returns true when archiving is off or the folder already exists. It returns false only
        /// when creating the folder threw.
        /// </summary>
        private bool CreateBackupFolder()
        {
            try
            {
                if (_configuration.archive && !this.BackupFolder.Exists)
                {
                    Logger.Info("AFT Outgoing - creating backup folder: {0}", BackupFolder.FullName);
                    BackupFolder.Create();
                    BackupFolder.Refresh();
                    Logger.Info("AFT Outgoing - created backup folder: {0}", BackupFolder.FullName);
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            return false;
        }

        private DirectoryInfo TargetFolder
        {
            get
            {
                return new DirectoryInfo(_configuration.folder);
            }
        }

        private DirectoryInfo BackupFolder
        {
            get
            {
                // The backup location is always a subfolder named "Backup" inside the target
                // folder.
                return new DirectoryInfo(Path.Combine(TargetFolder.FullName, "Backup"));
            }
        }

        private bool CheckLocalFoldersExist()
        {
            TargetFolder.Refresh();
            if (!TargetFolder.Exists)
            {
                Logger.Error("Cancelling AFT check. The target folder does not exist: {0}", TargetFolder.FullName);
                return false;
            }

            if (!CreateBackupFolder())
            {
                Logger.Error("Cancelling AFT check. The Backup folder could not be created.");
                return false;
            }

            return true;
        }

        public void CheckForFiles()
        {
            try
            {
                if (CheckLocalFoldersExist())
                {
                    // Searching only the top directory keeps files already moved into Backup from
                    // being sent again.
                    var files = TargetFolder.GetFiles(_configuration.pattern, SearchOption.TopDirectoryOnly);
                    if (files.Length == 0)
                    {
                        // With no matches, no email is stored at all.
                        return;
                    }

                    // For three matching files, batch mode stores one email with three
                    // attachments; otherwise it stores three emails with one attachment each.
                    if (_configuration.batch)
                    {
                        SendFiles(files);
                    }
                    else
                    {
                        foreach (var file in files)
                        {
                            SendFiles(new[] { file });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void SendFiles(FileInfo[] files)
        {
            try
            {
                Logger.Info("Sending AFT Outgoing to: {0} From: {1}", _configuration.to, _configuration.from);

                // Store Mail
                IMailStore mailStore = new MailStore(_configuration.from, new MailServerDataFolder().MailStoreDirectory);

                var multipart = new MultiPartEmail();
                // The X-sender and receiver list carry the same single addresses as From and To.
                multipart.XSender = _configuration.from;
                multipart.From = _configuration.from;
                multipart.XReceivers.Add(_configuration.to);
                multipart.To = _configuration.to;
                multipart.Subject = _configuration.subject;
                // The body lists the same files that are attached in the loop below.
                multipart.Body = CreateEmailMessageText(files);

                foreach (var file in files)
                {
                    multipart.AddAttachment(file);
                }

                using (var emailStreamReader = multipart.GetEmailStream())
                {
                    // If storing throws, the outer catch skips the archive and delete steps, so
                    // the files stay and are picked up by the next check.
                    mailStore.StoreOutboundEmail(emailStreamReader);
                }

                // If a move or delete fails, that file is logged and skipped while the rest are
                // still moved or deleted. Because a failure leaves the file in the target folder,
                // it will be sent again.
                if (_configuration.archive)
                {
                    foreach (var file in files)
                    {
                        this.MoveFileToBackupFolder(file);
                    }
                }
                else
                {
                    foreach (var file in files)
                    {
                        try
                        {
                            file.Delete();
                        }
                        catch (Exception ex)
                        {
                            Logger.Error(ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Builds the message text, a blank line, a heading and one file name per line. For message
        /// "Daily" with a.csv and b.csv, the lines are "Daily", "", "Attached file(s):", "a.csv",
        /// "b.csv".
        /// </summary>
        private string CreateEmailMessageText(System.Collections.Generic.IEnumerable<FileInfo> files)
        {
            try
            {
                var sb = new StringBuilder();
                sb.AppendLine(_configuration.message);
                sb.AppendLine();
                sb.AppendLine("Attached file(s):");

                foreach (var file in files)
                {
                    sb.AppendLine(file.Name);
                }

                return sb.ToString();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                // An empty body lets the send go ahead without the listing.
                return string.Empty;
            }
        }

        private void MoveFileToBackupFolder(FileInfo file)
        {
            try
            {
                var backupFolder = this.BackupFolder;
                // The file's plain name in Backup is tried first.
                var backupFile = new FileInfo(Path.Combine(backupFolder.FullName, file.Name));
                if (backupFile.Exists)
                {
                    // If the plain name is taken, the date-stamped name is used; an existing file
                    // with that stamped name is deleted so the move can succeed.
                    var dateStamp = DateUtility.GetUtcDateStamp(DateTime.Now);
                    backupFile = new FileInfo(Path.Combine(backupFolder.FullName, dateStamp + "." + file.Name));
                    if (backupFile.Exists)
                    {
                        backupFile.Delete();
                        backupFile.Refresh();
                    }
                }

                Logger.Info("AFT Outgoing - Backup file is: {0}", backupFile.FullName);
                file.MoveTo(backupFile.FullName);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }
    }
}
