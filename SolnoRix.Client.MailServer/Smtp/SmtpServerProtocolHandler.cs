/*
 * Serves one SMTP client connection as a line protocol. Write feeds received bytes into a command
 * buffer and processes every complete line, while each Read returns one queued response line
 * encoded as Latin-1. Commands move a transaction through None, Mail, Rcpt and Data. MAIL needs a
 * prior HELO or EHLO and a sender found in the user database, and each recipient is sorted as
 * local or remote. At the end of data the message is stored once in the sender's outbound store if
 * any recipient is remote, and once in each local recipient's inbound store.
 */
using System;
using System.IO;
using System.Text;
using SolnoRix.Client.MailServer.Data;
using SolnoRix.Client.MailServer.EmailStorage;
using SolnoRix.Network.Protocol;
using SolnoRix.Utility;
using NLog;

namespace SolnoRix.Client.MailServer.Smtp
{
    public class SmtpServerProtocolHandler : IProtocolHandler
    {        
        #region Fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private readonly IUserDatabase _userAuthentication;
        private readonly IMailStoreFactory _mailStoreFactory;
        private bool _protocolFinished;
        private readonly Encoding _encoding;
        private readonly LineBuffer _commandBuffer;
        private readonly LineBuffer _responseBuffer;
        /// <summary>
        /// Set by HELO or EHLO and never cleared, so later transactions on the same connection need
        /// no new greeting.
        /// </summary>
        private bool _heloReceived;
        private bool _quitReceived;
        private string _senderAddress;
        private bool _isAuthorisedSender;
        
        /// <summary>
        /// Reused for every transaction on this connection; Reset clears it between messages.
        /// </summary>
        private readonly SmtpEmail _smtpEmail = new SmtpEmail();

        private MailTransactionState _mailTransactionState;

        #endregion

        #region Constructor

        public SmtpServerProtocolHandler(IUserDatabase userAuthentication, IMailStoreFactory mailStoreFactory)
        {
            _encoding = TextEncodingUtility.Latin1;
            _commandBuffer = new LineBuffer(_encoding);
            _responseBuffer = new LineBuffer(_encoding);
            _userAuthentication = userAuthentication;
            _mailStoreFactory = mailStoreFactory;
            // Queued at construction so the 220 greeting is the first thing Read returns, before
            // the client sends anything.
            AddResponseToBuffer(String.Format("220 {0} SolnoRix SMTP Service ready.\r\n", Environment.MachineName), true);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Adds the response to buffer.
        /// </summary>
        /// <param name="response">The response.</param>
        private void AddResponseToBuffer(string response, bool writeToLog)
        {
            if (writeToLog)
            {
                Logger.Info(String.Format("SMTP Response: {0}", response));
            }            
            _responseBuffer.Write(response);
        }

        /// <summary>
        /// Processes the command line.
        /// </summary>
        /// <param name="line">The line.</param>
        private void ProcessCommandLine(string line)
        {
            // In Data state every line is message content and is not logged; a line holding only a
            // dot ends the message.
            if (_mailTransactionState == MailTransactionState.Data)
            {
                if (line.Equals("."))
                {
                    ProcessEndOfData();
                }
                else
                {
                    ProcessEmailDataLine(line);
                }
            }
            else
            {
                Logger.Info(String.Format("SMTP Command: {0}", line));
                // Commands are matched in upper case; addresses keep the case they were sent in.
                var command = line;
                line = line.ToUpperInvariant();

                // Both greetings are handled the same way and reply with a single 250 line that
                // advertises no extensions.
                if (line.StartsWith("HELO"))
                {
                    ProcessEhlo();
                }
                else if (line.StartsWith("EHLO"))
                {
                    ProcessEhlo();
                }
                else if (line.StartsWith("MAIL FROM:"))
                {
                    ProcessMail(command);
                }
                else if (line.StartsWith("RCPT TO:"))
                {
                    ProcessRcpt(command);
                }
                else if (line.StartsWith("DATA"))
                {
                    ProcessData();
                }
                else if (line.StartsWith("RSET"))
                {
                    ProcessRset();
                }
                else if (line.StartsWith("NOOP"))
                {
                    ProcessNoop();
                }
                else if (line.StartsWith("QUIT"))
                {
                    ProcessQuit();
                }
                else if (line.StartsWith("VRFY"))
                {
                    // These recognised commands get a 502 reply and change no state.
                    SendCommandNotImplementedResponse("VRFY");
                }
                else if (line.StartsWith("EXPN"))
                {
                    SendCommandNotImplementedResponse("EXPN");
                }
                else if (line.StartsWith("SOML"))
                {
                    SendCommandNotImplementedResponse("SOML");
                }
                else if (line.StartsWith("SAML"))
                {
                    SendCommandNotImplementedResponse("SAML");
                }
                else if (line.StartsWith("TURN"))
                {
                    SendCommandNotImplementedResponse("TURN");
                }
                else if (line.StartsWith("SEND"))
                {
                    SendCommandNotImplementedResponse("SEND");
                }
                else if (line.StartsWith("HELP"))
                {
                    SendCommandNotImplementedResponse("HELP");
                }
                else if (line.StartsWith("AUTH"))
                {
                    SendCommandNotImplementedResponse("AUTH");
                }
                else
                {
                    AddResponseToBuffer("502 Unrecognised command\r\n", true);
                }                
            }
        }

        private void SendCommandNotImplementedResponse(string command)
        {
            AddResponseToBuffer(String.Format("502 {0} Command not implemented\r\n", command), true);
        }

        private void Send250OkResponse()
        {
            AddResponseToBuffer("250 OK\r\n", true);
        }
        /*
        The first service command, which must be the EHLO command, receives an OK reply (which "announces" the extensions one supports), does a complete reset.
         * */
        private void ProcessEhlo()
        {
            // A greeting aborts any transaction in progress, discarding the recipients and data
            // collected so far.
            _smtpEmail.Reset();
            _mailTransactionState = MailTransactionState.None;
            _heloReceived = true;
            AddResponseToBuffer(String.Format("250 {0}\r\n", Environment.MachineName), true);
        }
        /*
         The next command part is the "MAIL" command, which has as a parameter the sender (email address), the return path and optional paramaters.
         */
        private void ProcessMail(string command)
        {
            if (!_heloReceived)
            {
                AddResponseToBuffer("503 Unexpected command. Send HELO or EHLO first.\r\n", true);
                return;
            }

            // A new MAIL is refused until the current transaction ends through end of data, RSET,
            // a new greeting or QUIT.
            if (_mailTransactionState != MailTransactionState.None)
            {
                AddResponseToBuffer("503 Unexpected command. The MAIL command must be the first in any transaction.\r\n", true);
                return;
            }
            // Substring(10) drops the ten characters of "MAIL FROM:", so "MAIL FROM: <name>" gives
            // "<name>" and then "name".
            _senderAddress = command.Substring(10).Trim();
            _senderAddress = TrimEmailAddressDelimiters(_senderAddress);

            // make sure it's a user on the mail server
            _isAuthorisedSender = _userAuthentication.IsValidEmailAddress(_senderAddress);

            // Only senders known to the user database can open a transaction; a rejected sender
            // leaves the state at None.
            if (_isAuthorisedSender)
            {
                // Reset comes first because XSender can be set only once per message and throws on
                // a second set.
                _smtpEmail.Reset();
                _smtpEmail.XSender = _senderAddress;
                _mailTransactionState = MailTransactionState.Mail;
                Send250OkResponse();
            }
            else
            {
                AddResponseToBuffer(string.Format("553 Requested action not taken: {0} is not a local user.\r\n", _senderAddress), true);
            }
        }

        /*RCPT TO:
               Who should receive email? 
               Email recipient, may be given several times in one transaction.
 */
        private void ProcessRcpt(string command)
        {
            if (_mailTransactionState == MailTransactionState.None)
            {
                AddResponseToBuffer("503 Unexpected command. The MAIL command must be the first in any transaction.\r\n", true);
                return;
            }

            if (_smtpEmail.IsXSenderSet)
            {
                // "RCPT TO:" is eight characters long; the rest, trimmed of spaces and angle
                // brackets, is the recipient address.
                var address = command.Substring(8).Trim();
                address = TrimEmailAddressDelimiters(address);

                // make sure it's a user on the mail server
                bool isLocalUser = _userAuthentication.IsValidEmailAddress(address);                
                // Unknown addresses are accepted as remote recipients rather than refused; only
                // remote ones are written into the message as x-receiver lines.
                _smtpEmail.AddXReceiver(address, isLocalUser);

                // Any accepted recipient moves the state to Rcpt, which DATA requires.
                _mailTransactionState = MailTransactionState.Rcpt;
                Send250OkResponse();
            }
            else
            {
                AddResponseToBuffer("503 Bad sequence of commands. Expected MAIL FROM: command.\r\n", true);
            }
        }

        private void ProcessData()
        {
            if (_mailTransactionState != MailTransactionState.Rcpt)
            {
                AddResponseToBuffer("503 Unexpected command. The email must have some recipients.\r\n", true);
            }
            else
            {
                if (_smtpEmail.IsXReceiverSet)
                {
                    // From here on ProcessCommandLine treats each line as message text until a
                    // lone dot arrives.
                    _mailTransactionState = MailTransactionState.Data;
                    AddResponseToBuffer("354 Start mail input; end with <CRLF>.<CRLF>\r\n", true);
                }
                else
                {
                    AddResponseToBuffer("503 Bad sequence of commands. Expected RCPT TO: command.\r\n", true);
                }
                
            }
        }

        /// <summary>
        /// Removes the transparency dot from a data line that starts with two dots
        /// and writes the line to the email.
        /// </summary>
        /// <param name="line">The line.</param>
        private void ProcessEmailDataLine(string line)
        {
            // Under SMTP dot-stuffing a client doubles a leading dot so content cannot end the
            // message early; "..sig" is stored as ".sig".
            if (line.StartsWith(".."))
            {
                line = line.Remove(0, 1);
            }
            // WriteLine throws unless both sender and recipient are set; Data state is reached
            // only after both, so the call succeeds here.
            _smtpEmail.WriteLine(line);
        }

        private void ProcessEndOfData()        
        {
            // State returns to None before storing, so a new MAIL is accepted after the reply.
            _mailTransactionState = MailTransactionState.None;
            
            using (StreamReader emailStream = _smtpEmail.GetEmailStream())
            {
                if (_smtpEmail.RemoteXReceivers.Count > 0)
                {
                    Logger.Info(String.Format("Storing email for remote delivery to {0} recipients", _smtpEmail.RemoteXReceivers.Count));
                    // One outbound copy goes into the sender's store however many remote
                    // recipients there are; the x-receiver lines inside it list them.
                    _mailStoreFactory.GetUserMailStore(_senderAddress).StoreOutboundEmail(emailStream);
                }

                foreach (var address in _smtpEmail.LocalXReceivers)
                {
                    Logger.Info(String.Format("Storing email for local user: {0}", address));
                    IMailStore mailStore = _mailStoreFactory.GetUserMailStore(address);
                    // Rewound before each local store so every copy starts at the first line,
                    // wherever the previous store left the position.
                    emailStream.BaseStream.Seek(0, SeekOrigin.Begin);
                    mailStore.StoreInboundEmail(emailStream);
                }
            }
            
            AddResponseToBuffer("250 Queued mail for delivery\r\n", true);
            // Reset closes the old writer and opens a new, empty buffer for the next message on
            // this connection.
            _smtpEmail.Reset();
        }

        private void ProcessRset()
        {
            _smtpEmail.Reset();
            _mailTransactionState = MailTransactionState.None;
            Send250OkResponse();
        }

        private void ProcessNoop()
        {
            Send250OkResponse();
        }

        private void ProcessQuit()
        {
            // Sets _quitReceived; the Read that returns the 221 reply then marks the protocol
            // finished.
            _smtpEmail.Reset();
            _mailTransactionState = MailTransactionState.None;
            _quitReceived = true;
            AddResponseToBuffer(string.Format("221 {0} Service closing transmission channel\r\n", Environment.MachineName), true);
        }

        private static string TrimEmailAddressDelimiters(string address)
        {
            return address.Trim().TrimStart('<').TrimEnd('>');
        }

        #endregion

        #region IProtocolHandler Members

        public bool IsProtocolFinished
        {
            get
            {
                return _protocolFinished;
            }
        }

        /// <summary>
        /// Returns one queued response line per call with CRLF added back, or null when nothing is
        /// queued. Once QUIT has been seen, any successful read sets IsProtocolFinished.
        /// </summary>
        public byte[] Read()
        {
            string line = _responseBuffer.ReadLine();
            if (line != null)
            {
                if (_quitReceived)
                {
                    _protocolFinished = true;
                }
                return _encoding.GetBytes(String.Format("{0}\r\n", line));
            }
            return null;
        }

        /// <summary>
        /// The loop handles every line the command buffer yields until ReadLine returns null, so
        /// several commands in one write are all answered in order.
        /// </summary>
        public void Write(byte[] incomingData)
        {                        
            _commandBuffer.Write(incomingData);
            string commandLine;
            while ((commandLine = _commandBuffer.ReadLine()) != null)
            {
                ProcessCommandLine(commandLine);
            }
        }

        /// <summary>
        /// None means no transaction, Mail means the sender was accepted, Rcpt means at least one
        /// recipient was accepted, and Data means message lines are being collected.
        /// </summary>
        private enum MailTransactionState
        {
            None,
            Mail,
            Rcpt,
            Data
        }
        #endregion
    }
}
