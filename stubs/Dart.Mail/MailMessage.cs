// Stand-in for Dart.Mail's MailMessage (the component is not served by any registry): only the
// members this project calls, with the MIME parsing and writing done by MimeKit.
using System;
using System.Collections.Generic;
using System.IO;
using MimeKit;

namespace Dart.Mail
{
    /// <summary>
    /// Wraps a MimeKit message: From, To and Cc read and write raw header values, while the text is
    /// held apart and only becomes the body when Save rebuilds it, reading each attachment's file
    /// from disk. Attachments parsed from a stream are decoded to files in Attachment.Directory or
    /// the temp folder, and Dispose deletes only those decoded files.
    /// </summary>
    public class MailMessage : IDisposable
    {
        private readonly MimeMessage _message;
        private readonly List<Attachment> _attachments = new List<Attachment>();
        private string _text;

        public MailMessage()
        {
            _message = new MimeMessage();
        }

        /// <summary>
        /// Parses a whole message; each attachment is decoded to a file in Attachment.Directory.
        /// </summary>
        public MailMessage(Stream stream)
        {
            _message = MimeMessage.Load(stream);
            _text = _message.TextBody;
            foreach (var part in _message.Attachments)
            {
                var mimePart = part as MimePart;
                if (mimePart == null || mimePart.Content == null)
                {
                    continue;
                }
                var folder = Attachment.Directory ?? Path.GetTempPath();
                var file = new FileInfo(Path.Combine(folder, Guid.NewGuid().ToString("N")));
                using (var output = file.Create())
                {
                    mimePart.Content.DecodeTo(output);
                }
                file.Refresh();
                _attachments.Add(new Attachment(mimePart.FileName ?? file.Name, file, true));
            }
        }

        public string From
        {
            get { return _message.Headers[HeaderId.From]; }
            set { _message.Headers[HeaderId.From] = value; }
        }

        public string To
        {
            get { return _message.Headers[HeaderId.To]; }
            set { _message.Headers[HeaderId.To] = value; }
        }

        public string Cc
        {
            get { return _message.Headers[HeaderId.Cc]; }
            set { _message.Headers[HeaderId.Cc] = value; }
        }

        public string Subject
        {
            get { return _message.Subject; }
            set { _message.Subject = value; }
        }

        /// <summary>
        /// DateTime.MinValue when the message has no readable Date header.
        /// </summary>
        public DateTime Date
        {
            get { return _message.Date == DateTimeOffset.MinValue ? DateTime.MinValue : _message.Date.LocalDateTime; }
            set
            {
                if (value != DateTime.MinValue)
                {
                    _message.Date = new DateTimeOffset(value);
                }
            }
        }

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }

        public HeaderCollection Headers
        {
            get { return new HeaderCollection(_message.Headers); }
        }

        public List<Attachment> Attachments
        {
            get { return _attachments; }
        }

        /// <summary>
        /// Writes the message: the text alone, or the text and the attachments as multipart/mixed.
        /// </summary>
        public void Save(Stream stream)
        {
            var text = new TextPart("plain") { Text = _text ?? string.Empty };
            if (_attachments.Count == 0)
            {
                _message.Body = text;
            }
            else
            {
                var mixed = new Multipart("mixed") { text };
                foreach (var attachment in _attachments)
                {
                    var mimeType = MimeTypes.GetMimeType(attachment.FileName);
                    var part = new MimePart(mimeType)
                    {
                        Content = new MimeContent(new MemoryStream(File.ReadAllBytes(attachment.Content.FullName))),
                        ContentDisposition = new ContentDisposition(ContentDisposition.Attachment),
                        // An attached mail stays readable as a mail: MIME allows no base64 for message/rfc822.
                        ContentTransferEncoding = mimeType == "message/rfc822" ? ContentEncoding.EightBit : ContentEncoding.Base64,
                        FileName = attachment.FileName
                    };
                    mixed.Add(part);
                }
                _message.Body = mixed;
            }
            _message.WriteTo(stream);
        }

        public void Dispose()
        {
            foreach (var attachment in _attachments)
            {
                attachment.DeleteDecodedContent();
            }
            _message.Dispose();
        }
    }
}
