/*
 * Matches one stored email file against a single incoming-transfer rule and, when it matches,
 * saves the email's attachments into the rule's output folder. The constructor checks the rule and
 * confirms that the folder exists, throwing if either check fails. CheckEmailForIncomingFiles
 * opens the file read-only and parses it with Dart.Mail's MailMessage. It then tests the sender by
 * case-insensitive substring and the subject by wildcard, and hands each attachment to
 * SaveAttachment. That method either deletes or date-stamp-renames a same-named existing file,
 * depending on the overwrite flag. Failures while checking or saving are logged, not thrown.
 */
namespace SolnoRix.Client.AutoFileTransfer
{
    using System;
    using System.IO;
    using SolnoRix.Client.AutoFileTransfer.Configuration;
    using SolnoRix.Utility;
    using NLog;
    using Dart.Mail;

    public class AftIncoming
    {
        /// <summary>
        /// The rule supplies the name, sender filter, subject pattern, folder and overwrite flag,
        /// and is fixed after construction.
        /// </summary>
        private readonly IncomingFile _configuration;
        /// <summary>
        /// Read through OutputFolder rather than directly so that Exists reflects the current disk
        /// state.
        /// </summary>
        private DirectoryInfo _outputFolder;

        public AftIncoming(IncomingFile config)
        {
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            if (config.folder == null)
            {
                throw new ArgumentNullException("config");
            }

            if (config.folder.Length == 0)
            {
                throw new ArgumentException("AFT Folder cannot be empty.");
            }

            _configuration = config;
            // Runs last, so a missing folder throws before a half-built object can be used.
            SetupLocalFolders();
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public void CheckEmailForIncomingFiles(FileInfo emailFile)
        {
            if (emailFile == null)
            {
                throw new ArgumentNullException("emailFile");
            }

            try
            {
                Logger.Info("Checking email file: {0} against AFT rule: {1}", emailFile.Name, _configuration.name);

                using (var stream = new FileStream(emailFile.FullName, FileMode.Open, FileAccess.Read))
                {
                    using (MailMessage mail = new MailMessage(stream))
                    {
                        if (mail.From.ToLowerInvariant().Contains(_configuration.from.ToLowerInvariant()) &&
                            StringSearchUtility.WildcardSearchIsMatch(mail.Subject, _configuration.subject, true))
                        {
                            Logger.Info(
                                "Email From: {0} Subject: {1} matches Rule: {2}",
                                _configuration.from,
                                _configuration.subject,
                                _configuration.name);

                            // SaveAttachment catches its own errors, so one failed attachment does
                            // not stop the rest from being saved.
                            foreach (var attachment in mail.Attachments)
                            {
                                this.SaveAttachment(attachment);
                            }
                        }
                    }

                    stream.Close();
                }
            }
            catch (Exception ex)
            {
                // Open or parse failures end here, and the caller gets no signal that the file was
                // not processed.
                Logger.Error(ex);
            }
        }

        private void SaveAttachment(Attachment att)
        {
            try
            {
                if (this.OutputFolder.Exists)
                {
                    // The attachment's name goes through FileUtility.GetSafeFileName before being
                    // joined to the folder path.
                    var outputFile = Path.Combine(OutputFolder.FullName, FileUtility.GetSafeFileName(att.FileName));
                    Logger.Info("Saving attachment to: {0}", outputFile);

                    var outputFileInfo = new FileInfo(outputFile);
                    if (outputFileInfo.Exists)
                    {
                        Logger.Info("File already exists: {0}", outputFileInfo.FullName);
                        // With overwrite on, the old file is deleted; otherwise it is renamed
                        // aside so the new copy can take its name.
                        if (_configuration.overwrite)
                        {
                            Logger.Info("Deleting existing file: {0}", outputFileInfo.FullName);
                            outputFileInfo.Delete();
                        }
                        else
                        {
                            CreateBackupFile(outputFileInfo.FullName);
                        }
                    }

                    // Passing true lets the copy replace any file still at that path.
                    att.Content.CopyTo(outputFileInfo.FullName, true);
                    // FileInfo caches its state from creation, so without Refresh, Length would
                    // not reflect the newly written file.
                    outputFileInfo.Refresh();
                    Logger.Info("Saved file to: {0} Size: {1}", outputFileInfo.FullName, StringUtility.FormatStringKilobytes(outputFileInfo.Length));
                }
                else
                {
                    Logger.Warn("Cannot save attachment. AFT folder does not exist: {0}", OutputFolder);
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void CreateBackupFile(string fileName)
        {
            var outputFile = new FileInfo(fileName);
            // The stamp is prefixed with a dot, so "report.csv" becomes "<stamp>.report.csv" in
            // the same folder.
            var backupName = string.Format("{0}.{1}", DateUtility.GetUtcDateStamp(DateTime.Now), outputFile.Name);
            backupName = Path.Combine(this.OutputFolder.FullName, backupName);
            Logger.Info("Creating back-up of existing file: {0}", backupName);

            // If a backup with that name already exists, MoveTo throws; SaveAttachment then logs
            // the error and skips the copy.
            outputFile.MoveTo(backupName);
        }

        private DirectoryInfo OutputFolder
        {
            get
            {
                // DirectoryInfo caches Exists, so it is refreshed on every read.
                _outputFolder.Refresh();
                return _outputFolder;
            }
        }

        private void SetupLocalFolders()
        {
            _outputFolder = new DirectoryInfo(_configuration.folder);
            if (!OutputFolder.Exists)
            {
                throw new Exception(string.Format("The output folder does not exist: {0}", OutputFolder.FullName));
            }
        }
    }
}
