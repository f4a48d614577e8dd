using System;
using System.IO;
using Dart.Mail;
using SolnoRix.Zip;

namespace SolnoRix.Email
{
    /// <summary>
    /// Converts stored messages, plain or zipped, into Email objects with sender, recipients,
    /// subject, date, body, hop count and envelope headers.
    /// </summary>
    public static class EmailParser
    {
        static EmailParser()
        {
            // Any attachments decoded while a message is parsed are written to the system temp
            // folder.
            Attachment.Directory = Path.GetTempPath();
        }

        /// <summary>
        /// Parses an email from a stream into an IP Signature Email object.
        /// The stream is closed at the end.
        /// </summary>
        public static Email ParseEmail(Stream emailStream)
        {
            // Set only once every field has been read, so an exception after that point comes from
            // disposing the message and the parsed email is still returned.
            bool recover = false;
            Email email = null;
            try
            {
                using (MailMessage message = new MailMessage(emailStream))
                {
                    email = new Email
                            {
                                XSender = MailMessageUtility.GetHeaderValue(message, "x-sender"),
                                From = message.From ?? string.Empty,
                                To = message.To ?? string.Empty,
                                Cc = message.Cc ?? string.Empty,
                                Subject = message.Subject ?? string.Empty,
                                Date = MailMessageUtility.GetDate(message),
                                MessageId = MailMessageUtility.GetHeaderValue(message, "message-id"),
                                Body = MailMessageUtility.GetBodyText(message)
                            };

                    email.CheckXsenderIsSet();

                    // Email may have X-Receivers in multiple headers
                    var xReceivers = MailMessageUtility.GetHeaderValues(message, "x-receiver");
                    email.XReceivers.AddRange(xReceivers);

                    // Each relay adds a Received header, so three such headers give a hop count of
                    // 3.
                    email.HopCount = MailMessageUtility.GetHeaderValues(message, "received").Count;
                    recover = true;
                }
            }
            catch (Exception ex)
            {
                if (recover)
                {
                    Console.WriteLine("Recoverable Dispose error parsing email: \r\n {0}", ex);
                }
                else
                {
                    // Failures before all fields are read reach the caller, and no partial email
                    // is returned.
                    throw;
                }
            }

            return email;
        }

        /// <summary>
        /// Parse an email from the contents of file.
        /// The file is closed at the end.
        /// </summary>
        public static Email ParseEmailFile(FileInfo emailFile)
        {
            Email email;
            using (var inputStream = new FileStream(emailFile.FullName, FileMode.Open, FileAccess.Read))
            {
                email = ParseEmail(inputStream);
                inputStream.Close();
            }

            return email;
        }

        /// <summary>
        /// The unzipped copy is deleted after parsing, also when parsing throws.
        /// </summary>
        public static Email ParseZippedEmailFile(FileInfo zipFile)
        {
            var tempDir = Path.GetTempPath();

            var contentFile = ZipEmailFileUtility.UnzipEmailFile(zipFile, tempDir);

            try
            {
                return ParseEmailFile(contentFile);
            }
            finally
            {
                contentFile.Delete();
            }
        }
    }
}
