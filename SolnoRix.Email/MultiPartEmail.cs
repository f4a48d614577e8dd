/*
 * Adds a list of attachment files to Email and builds a mail message from its fields, returned as
 * a readable stream. Attachments must be added with AddAttachment before GetEmailStream is called.
 * Each call builds a new MailMessage and writes x-sender and x-receiver lines into a MemoryStream
 * ahead of the saved message. It then rewinds the stream, and all text is handled as Latin1 so
 * each character is one byte.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Dart.Mail;
using SolnoRix.Utility;
using MailMessage = Dart.Mail.MailMessage;

namespace SolnoRix.Email
{
    public class MultiPartEmail : Email
    {
        /// <summary>
        /// Files are kept by reference and are attached by full path only when GetEmailStream runs.
        /// </summary>
        private readonly List<FileInfo> _attachments = new List<FileInfo>();

        public void AddAttachment(FileInfo file)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            // A missing file is rejected here, at add time, instead of when the message is built.
            if (!file.Exists)
            {
                throw new ArgumentException("Attachment file does not exist");
            }

            _attachments.Add(file);
        }

        public override StreamReader GetEmailStream()
        {
            var message = new MailMessage();

            // Date is always copied. The string fields below are set only when non-empty, so
            // otherwise the message keeps its own defaults.
            message.Date = Date;

            if (!string.IsNullOrEmpty(From))
            {
                message.From = From;
            }

            if (!string.IsNullOrEmpty(Subject))
            {
                message.Subject = Subject;
            }

            if (!string.IsNullOrEmpty(To))
            {
                message.To = To;
            }

            if (!string.IsNullOrEmpty(Cc))
            {
                message.Cc = Cc;
            }

            if (!string.IsNullOrEmpty(Body))
            {
                message.Text = Body;
            }

            // Add attachments
            foreach (var file in _attachments)
            {
                var attachment = new Attachment(file.FullName);
                message.Attachments.Add(attachment);
            }

            // Add the x-sender header
            // MemoryStream must be reusable! Get bytes in Latin1 encoding so that each character is represented by just one byte.
            // (Standard UTF-8 will use a variable number of bytes from 1-4, which will mess up calculations in other libraries.)
            var encoding = TextEncodingUtility.Latin1;
            var stream = new MemoryStream();
            stream.Seek(0, SeekOrigin.Begin);
            // These lines are written before message.Save, so they appear above the saved headers.
            // For example, XSender "a@b" and two receivers give three lines, each ended by CRLF.
            if (!string.IsNullOrEmpty(XSender))
            {
                byte[] xsenderBytes = encoding.GetBytes(string.Format("x-sender: {0}\r\n", XSender));
                stream.Write(xsenderBytes, 0, xsenderBytes.Length);
            }

            foreach (var receiver in XReceivers)
            {
                byte[] xreceiverBytes = encoding.GetBytes(string.Format("x-receiver: {0}\r\n", receiver));
                stream.Write(xreceiverBytes, 0, xreceiverBytes.Length);
            }

            // Save appends the message after the prefixed lines. The message is disposed because
            // only the stream is handed out.
            message.Save(stream);
            message.Dispose();

            // The stream is rewound so reading starts at the first prefixed line rather than at
            // the end.
            stream.Seek(0, SeekOrigin.Begin);

            // Latin1 matches the encoding of the prefixed lines, and the caller owns the reader
            // and its stream.
            return new StreamReader(stream, TextEncodingUtility.Latin1);
        }
    }
}
