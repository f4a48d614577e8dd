using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using MimeKit;
using SolnoRix.Utility;

namespace SolnoRix.Email
{
    /// <summary>
    /// A text mail with its envelope: x-sender is the local account that sends it, and each
    /// x-receiver an address it is delivered to.
    /// </summary>
    public class Email
    {
        public Email()
        {
            XSender = string.Empty;
            From = string.Empty;
            To = string.Empty;
            Cc = string.Empty;
            Subject = string.Empty;
            MessageId = string.Empty;
            Body = string.Empty;
            Date = DateTime.Now;
            XReceivers = new List<string>();
        }

        public string XSender { get; set; }
        public string From { get; set; }
        public string To { get; set; }
        public string Cc { get; set; }
        public string Subject { get; set; }
        public DateTime Date { get; set; }
        public string MessageId { get; set; }
        public string Body { get; set; }
        public List<string> XReceivers { get; private set; }
        public int HopCount { get; set; }

        /// <summary>
        /// A mail without an x-sender header is taken to come from the address in its From header.
        /// </summary>
        public void CheckXsenderIsSet()
        {
            MailboxAddress sender;
            if (string.IsNullOrEmpty(XSender) && MailboxAddress.TryParse(From, out sender))
            {
                XSender = sender.Address;
            }
        }

        /// <summary>
        /// The whole message as text/plain, envelope headers first, in a Latin-1 reader at its start.
        /// </summary>
        public virtual StreamReader GetEmailStream()
        {
            var sb = new StringBuilder();
            if (!string.IsNullOrEmpty(XSender))
            {
                sb.AppendFormat("x-sender: {0}\r\n", XSender);
            }
            foreach (var receiver in XReceivers)
            {
                sb.AppendFormat("x-receiver: {0}\r\n", receiver);
            }
            sb.AppendFormat("Date: {0}\r\n", MimeKit.Utils.DateUtils.FormatDate(new DateTimeOffset(Date)));
            AppendHeader(sb, "Message-ID", MessageId);
            AppendHeader(sb, "From", From);
            AppendHeader(sb, "To", To);
            AppendHeader(sb, "Cc", Cc);
            AppendHeader(sb, "Subject", Subject);
            sb.Append("MIME-Version: 1.0\r\nContent-Type: text/plain; charset=iso-8859-1\r\nContent-Transfer-Encoding: 8bit\r\n\r\n");
            sb.Append((Body ?? string.Empty).Replace("\r\n", "\n").Replace("\n", "\r\n"));
            sb.Append("\r\n");
            var stream = new MemoryStream(TextEncodingUtility.Latin1.GetBytes(sb.ToString()));
            return new StreamReader(stream, TextEncodingUtility.Latin1);
        }

        /// <summary>
        /// Writes the mail as text only: headers and body, no attachments.
        /// </summary>
        public void CreateTextOnlyEmlFile(FileInfo emlFile)
        {
            using (var reader = GetEmailStream())
            {
                File.WriteAllText(emlFile.FullName, reader.ReadToEnd(), TextEncodingUtility.Latin1);
            }
            emlFile.Refresh();
        }

        private static void AppendHeader(StringBuilder sb, string name, string value)
        {
            if (!string.IsNullOrEmpty(value))
            {
                sb.AppendFormat("{0}: {1}\r\n", name, value);
            }
        }
    }
}
