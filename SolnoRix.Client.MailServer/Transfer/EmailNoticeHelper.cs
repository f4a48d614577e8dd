/*
 * Both methods build a notice mail from the postmaster address and file it directly into a user's
 * inbox through a MailStore under the given root folder. The insufficient-credit notice is limited
 * to one per address through a list owned by the caller, which this code only checks and adds to.
 * The oversize notice parses the rejected message's zipped file and copies its From, To, Subject
 * and Date into the notice body. Each method catches and logs every exception, so a failed notice
 * never reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using SolnoRix.Client.MailServer.Configuration;
using SolnoRix.Client.MailServer.EmailStorage;
using SolnoRix.Email;
using SolnoRix.EmailTransfer.Interface.DTO;
using NLog;

namespace SolnoRix.Client.MailServer.Transfer
{
    public static class EmailNoticeHelper
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Files one insufficient-credit notice into the user's inbox; the list records who has
        /// been told so each address gets only one notice per list.
        /// </summary>
        public static void SendNoticeOfInsufficientCreditForEmail(string userEmailAddress, DirectoryInfo mailstoreRootFolder, List<string> insufficientCreditUsers)
        {
            try
            {
                // A null or empty address returns before the list is touched, so it is never
                // recorded.
                if (string.IsNullOrEmpty(userEmailAddress))
                {
                    Logger.Warn("Cannont send email to blank email address.");
                    return;
                }

                // Recorded before the mail is built and stored, so if storing fails the address is
                // still marked and no retry is made.
                if (!insufficientCreditUsers.Contains(userEmailAddress))
                {
                    // List.Contains compares strings ordinally and with case, so the same address
                    // written in different case is treated as new and gets a second notice.
                    insufficientCreditUsers.Add(userEmailAddress);

                    Email.Email insufficientCreditEmail = new Email.Email();
                    insufficientCreditEmail.XSender = MailServerConfiguration.PostmasterEmailAddress;
                    insufficientCreditEmail.From = MailServerConfiguration.PostmasterEmailAddress;
                    insufficientCreditEmail.To = userEmailAddress;
                    insufficientCreditEmail.Subject = "Notice: You currently have insufficient credit to send emails.";
                    insufficientCreditEmail.XReceivers.Add(userEmailAddress);

                    StringBuilder body = new StringBuilder();
                    // DateTime.Now is the local time of this machine, formatted by the current
                    // culture.
                    body.Append(string.Format("Date: {0}", DateTime.Now));
                    body.AppendLine();
                    body.AppendLine("You currently have insufficient credit to send all the emails in your outbox.");
                    body.AppendLine();
                    body.AppendLine("Your emails are currently held in the outbound message queue, there is no need to resend them.");
                    body.AppendLine();
                    body.AppendLine("When you top-up your pre-pay credit, the emails will be delivered as normal.");

                    insufficientCreditEmail.Body = body.ToString();

                    // A new store is built for the recipient address and root folder on each call,
                    // and the notice is filed as inbound mail.
                    IMailStore mailstore = new MailStore(userEmailAddress, mailstoreRootFolder);
                    mailstore.StoreInboundEmail(insufficientCreditEmail.GetEmailStream());
                }
            }
            catch (Exception ex)
            {
                // The exception is only logged; by now the address may already be in the list, so
                // the notice is not tried again for that list.
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Files a notice that a queued message was too large and deleted; the file is read here,
        /// so it must still exist when this is called.
        /// </summary>
        public static void SendNoticeOfOverSizeOutboundEmail(EmailFileDTO email, FileInfo file, DirectoryInfo mailstoreRootFolder)
        {
            try
            {
                // Logged before the file is parsed, so this line appears even when reading the
                // file then fails.
                Logger.Info(string.Format("Sending deleted email notice to user: {0}", email.UserEmailAddress));

                // The queued message is parsed only for its header values; if parsing throws, no
                // notice is stored.
                Email.Email oversizeEmail = EmailParser.ParseZippedEmailFile(file);

                Email.Email deletedEmailNotice = new Email.Email();
                deletedEmailNotice.XSender = MailServerConfiguration.PostmasterEmailAddress;
                deletedEmailNotice.From = MailServerConfiguration.PostmasterEmailAddress;
                deletedEmailNotice.To = email.UserEmailAddress;
                // The original Date value is embedded as its own string form.
                deletedEmailNotice.Subject = string.Format("Notice: Your email (sent {0}) was too large for upload to the server.", oversizeEmail.Date);
                deletedEmailNotice.XReceivers.Add(email.UserEmailAddress);

                StringBuilder body = new StringBuilder();
                body.AppendLine("The email was too large for upload to the server.");
                body.AppendLine("The email has been deleted from the outbound message queue.");
                body.AppendLine("The email will not be delivered.");
                body.AppendLine();
                body.AppendLine("Details of the deleted email follow:");
                body.AppendLine();
                // Append followed by AppendLine puts each copied field on its own line.
                body.Append(string.Format("From: {0}", oversizeEmail.From));
                body.AppendLine();
                body.Append(string.Format("To: {0}", oversizeEmail.To));
                body.AppendLine();
                body.Append(string.Format("Subject: {0}", oversizeEmail.Subject));
                body.AppendLine();
                body.Append(string.Format("Date: {0}", oversizeEmail.Date));
                body.AppendLine();
                // Two line ends after the Date field leave one blank line before the advice text.
                body.AppendLine();
                body.AppendLine("To avoid having further messages rejected, reduce the size of the emails you send:");
                body.AppendLine();
                body.AppendLine("   i.  Remove or compress (ZIP) any attachments.");
                body.AppendLine("   ii. Send emails in 'Plain Text' format.");
                body.AppendLine();
                body.AppendLine("Please contact your local email administrator if you require further information.");

                deletedEmailNotice.Body = body.ToString();

                // Delivered to the owner of the queued mail, the address in the To header.
                IMailStore mailstore = new MailStore(email.UserEmailAddress, mailstoreRootFolder);
                mailstore.StoreInboundEmail(deletedEmailNotice.GetEmailStream());
            }
            catch (Exception ex)
            {
                // As in the credit notice, failure is only logged and the caller is not told.
                Logger.Error(ex);
            }
        }
    }
}
