using System;
using System.Collections.Generic;
using System.IO;
using SolnoRix.Utility;

namespace SolnoRix.Client.MailServer.Smtp
{
    /// <summary>
    /// Buffers one email in memory as Latin-1 text with CRLF line endings. The x-sender and
    /// x-receiver lines go in first, and body lines follow through WriteLine. Reset starts the next
    /// email.
    /// </summary>
    public class SmtpEmail
    {
        #region Fields

        private StreamWriter _emailStreamWriter;
        private bool _isXSenderSet;
        private bool _isXReceiverSet;
        private List<string> _remoteRecipients;
        private List<string> _localRecipients;

        #endregion

        private string _xSender = String.Empty;

        #region Constructor

        public SmtpEmail()
        {
            Reset();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Trims the email address delimiters.  i.e. <>
        /// </summary>
        /// <param name="address">The address.</param>
        /// <returns>the trimmed address</returns>
        private static string TrimEmailAddressDelims(string address)
        {
            // Whitespace is trimmed before the brackets, so " <a@b> " yields "a@b". Repeated
            // brackets are all removed.
            return address.Trim().TrimStart('<').TrimEnd('>');
        }

        #endregion

        #region Properties

        /// <summary>
        /// get/set the XSender.  Non-smtp standard but we use it for quick access to the sender.  Only settable once.
        /// </summary>
        /// <exception cref="InvalidOperationException">Throws an exception if the XSender has already been set..</exception>
        public string XSender
        {
            get
            {
                if (!_isXSenderSet)
                {
                    throw new InvalidOperationException("x-sender has not been set for this email.");
                }
                return _xSender;
            }
            set
            {
                if (_isXSenderSet)
                {
                    throw new InvalidOperationException("x-sender has already been set for this email.");                    
                }

                var address = TrimEmailAddressDelims(value);
                _xSender = address;
                // The header is written when the sender is set, so it always comes before body
                // lines, since WriteLine refuses data until then.
                _emailStreamWriter.WriteLine(String.Format("x-sender: {0}", address));
                _isXSenderSet = true;
            }
        }

        /// <summary>
        /// Adds an XReceiver.  Non-smtp standard but we use it for quick access to the recipient.  You can have multiple recepients.
        /// </summary>
        /// <param name="recipientEmailAddress">The recipient email address.</param>
        /// <param name="isLocalUser">Indicates if the XReceiver is a local user.</param>
        public void AddXReceiver(string recipientEmailAddress, bool isLocalUser)
        {
            var address = TrimEmailAddressDelims(recipientEmailAddress);

            if (isLocalUser)
            {
                // Local recipients are only listed here and get no x-receiver line in the stream.
                _localRecipients.Add(address);
            }
            else
            {
                _remoteRecipients.Add(address);
                _emailStreamWriter.WriteLine(String.Format("x-receiver: {0}", address));
            }
            // Either kind counts, so an email with only local recipients can take data even though
            // its stream has no x-receiver line.
            _isXReceiverSet = true;
        }

        /// <summary>
        /// Indicates if the x-sender has been set.
        /// </summary>
        public bool IsXSenderSet
        {
            get { return _isXSenderSet; }
        }

        /// <summary>
        /// Indicates if the x-receiver has been set.
        /// </summary>
        public bool IsXReceiverSet
        {
            get { return _isXReceiverSet; }
        }

        /// <summary>
        /// Gets the local x-receivers.
        /// </summary>
        /// <value>The local x receivers.</value>
        public List<string> LocalXReceivers
        {
            get { return _localRecipients; }
        }

        /// <summary>
        /// Gets the remote x-receivers.
        /// </summary>
        /// <value>The remote x receivers.</value>
        public List<string> RemoteXReceivers
        {
            get { return _remoteRecipients; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Resets this instance to allow a new email to be created.
        /// </summary>
        public void Reset()
        {
            _isXSenderSet = false;
            _isXReceiverSet = false;
            _xSender = String.Empty;
            // New lists are made rather than cleared, so lists already handed out keep the
            // previous email's recipients.
            _localRecipients = new List<string>();
            _remoteRecipients = new List<string>();

            if (_emailStreamWriter != null)
            {
                // Closing the writer also closes its MemoryStream, so a reader returned earlier by
                // GetEmailStream stops working after Reset.
                _emailStreamWriter.Close();
                _emailStreamWriter = null;
            }
            _emailStreamWriter = new StreamWriter(new MemoryStream(), TextEncodingUtility.Latin1);
            // Every line must already be in the MemoryStream, because GetEmailStream rewinds it
            // without flushing.
            _emailStreamWriter.AutoFlush = true;
            _emailStreamWriter.NewLine = "\r\n";
        }

        public void WriteLine(string text)
        {
            if (_isXSenderSet && _isXReceiverSet)
            {
                _emailStreamWriter.WriteLine(text);
                return;
            }
            throw new InvalidOperationException("x-sender and x-receiver must be set before writing email data.");
        }

        /// <summary>
        /// Gets the email stream.  When done the StreamReader should be closed and disposed.
        /// </summary>
        /// <returns></returns>
        public StreamReader GetEmailStream()
        {
            Stream stream = _emailStreamWriter.BaseStream;
            // This rewinds the writer's own stream instead of copying it, so the reader and any
            // later writes share one position.
            stream.Seek(0, SeekOrigin.Begin);
            // Disposing this reader closes the shared stream, and later writes fail until Reset.
            return new StreamReader(stream, TextEncodingUtility.Latin1);
        }

        #endregion
   }
}
