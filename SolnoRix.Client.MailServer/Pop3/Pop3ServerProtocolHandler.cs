/*
 * Implements the server side of a POP3 session as a byte-in, byte-out protocol handler. Write
 * appends incoming bytes to a command buffer and runs each complete line through
 * ProcessCommandLine, which dispatches on the command word to a handler. Each handler queues reply
 * text or raw message bytes in a response buffer, which Read drains one line at a time. A
 * successful PASS opens the user's mail store and wraps its mail drop in a Pop3MailDrop; until
 * then every mailbox command gets a not-authorised reply. QUIT sets the finished flag, applies
 * pending deletions if signed in, and queues the final reply.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SolnoRix.Client.MailServer.Data;
using SolnoRix.Client.MailServer.EmailStorage;
using SolnoRix.Network.Protocol;
using SolnoRix.Utility;
using NLog;

namespace SolnoRix.Client.MailServer.Pop3
{
    public class Pop3ServerProtocolHandler : IProtocolHandler
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private const byte AsciiFullstop = 46;  //character '.'

        /// <summary>
        /// CR LF, added after each message line because the line reader hands lines back without
        /// it.
        /// </summary>
        private readonly byte[] _newLineBytes = new byte[] { 13, 10 };
        private readonly Encoding _encoding;
        private readonly IUserDatabase _userAuthentication;
        private readonly IMailStoreFactory _mailStoreFactory;
        /// <summary>
        /// Collects raw client bytes until whole command lines can be read out.
        /// </summary>
        private readonly LineBuffer _commandBuffer;
        /// <summary>
        /// Holds every queued reply, including full message bodies, until Read takes it line by
        /// line.
        /// </summary>
        private readonly LineBuffer _responseBuffer;

        private string _userName = string.Empty;
        private string _emailAddress = string.Empty;
        private bool _quitting;
        private bool _authenticated;
        /// <summary>
        /// Null until PASS succeeds; every handler that uses it checks _authenticated first.
        /// </summary>
        private Pop3MailDrop _userMailDrop;

        /// <summary>
        /// Queues the greeting at once, so the first Read of a new session returns it before any
        /// command arrives.
        /// </summary>
        public Pop3ServerProtocolHandler(IUserDatabase userAuthentication, IMailStoreFactory mailStoreFactory)
        {
            // The same encoding is used to queue replies and to turn them back into bytes in Read.
            _encoding = TextEncodingUtility.Latin1;
            _commandBuffer = new LineBuffer(_encoding);
            _responseBuffer = new LineBuffer(_encoding);
            _userAuthentication = userAuthentication;
            _mailStoreFactory = mailStoreFactory;

            //welcome the user
            AddResponseToBuffer(string.Format("+OK {0} POP3 Service ready\r\n", Environment.MachineName), true);
        }

        /// <summary>
        /// Byte overload with no logging, used for message content so mail bodies stay out of the
        /// log.
        /// </summary>
        private void AddResponseToBuffer(byte[] data)
        {
            _responseBuffer.Write(data);
        }

        private void AddResponseToBuffer(string response, bool writeToLog)
        {
            if (writeToLog)
            {
                Logger.Info(string.Format("POP3 Response: {0}", response));
            }
            _responseBuffer.Write(response);
        }

        /// <summary>
        /// Checks command prefixes in order, case-insensitively, and routes to a handler; any
        /// exception from a handler becomes an -ERR reply instead of leaving the session.
        /// </summary>
        private void ProcessCommandLine(string commandLine)
        {
            // Worked out before logging so a password is written to the log only as asterisks.
            bool isPassCommand = commandLine.StartsWith("PASS ", StringComparison.InvariantCultureIgnoreCase);
            Logger.Info(string.Format("POP3 Command: {0}", isPassCommand ? "PASS ****" : commandLine));

            try
            {
                //check for user command
                if (commandLine.StartsWith("USER ", StringComparison.InvariantCultureIgnoreCase))
                {
                    HandleUserCommand(commandLine);
                }

                //check for pass command
                else if (commandLine.StartsWith("PASS ", StringComparison.InvariantCultureIgnoreCase))
                {
                    HandlePassCommand(commandLine);
                }

                //check for stat command
                else if (commandLine.StartsWith("STAT", StringComparison.InvariantCultureIgnoreCase))
                {
                    HandleStatCommand();
                }

                //check for list command
                else if (commandLine.Equals("LIST", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Bare LIST matches exactly and lists all; "LIST " with a space goes to the
                    // single-message form, so "LISTX" reaches neither.
                    HandleListCommand();
                }
                else if (commandLine.StartsWith("LIST ", StringComparison.InvariantCultureIgnoreCase))
                {
                    HandleListCommand(commandLine);
                }

                //check for retr command
                else if (commandLine.StartsWith("RETR ", StringComparison.InvariantCultureIgnoreCase))
                {
                    HandleRetrCommand(commandLine);
                }

                //check for top command
                else if (commandLine.StartsWith("TOP ", StringComparison.InvariantCultureIgnoreCase))
                {
                    HandleTopCommand(commandLine);
                }

                //check for dele command
                else if (commandLine.StartsWith("DELE ", StringComparison.InvariantCultureIgnoreCase))
                {
                    HandleDeleCommand(commandLine);
                }

                //check for uidl command
                else if (commandLine.Equals("UIDL", StringComparison.InvariantCultureIgnoreCase))
                {
                    HandleUidlCommand();
                }
                else if (commandLine.StartsWith("UIDL ", StringComparison.InvariantCultureIgnoreCase))
                {
                    HandleUidlCommand(commandLine);
                }

                //check for rset command
                else if (commandLine.StartsWith("RSET", StringComparison.InvariantCultureIgnoreCase))
                {
                    HandleRsetCommand();
                }

                //check for noop command
                else if (commandLine.StartsWith("NOOP", StringComparison.InvariantCultureIgnoreCase))
                {
                    AddResponseToBuffer("+OK NOOP\r\n", true);
                }

                //check for quit command
                else if (commandLine.StartsWith("QUIT", StringComparison.InvariantCultureIgnoreCase))
                {
                    HandleQuitCommand();
                }

                //unrecognised command
                else
                {
                    AddResponseToBuffer("-ERR Command not implemented\r\n", true);
                }
            }
            catch (Exception ex)
            {
                // Writing the error reply is wrapped too, so a failure while queuing it is only
                // logged.
                Logger.Error(ex);
                try
                {
                    AddResponseToBuffer(string.Format("-ERR Internal Error: {0}\r\n", ex.Message), true);
                }
                catch (Exception ex2)
                {
                    Logger.Error(ex2);
                }
            }
        }

        private void HandleUserCommand(string commandLine)
        {
            // Index 5 skips the "USER " prefix; the rest, spaces included, is the name.
            string commandArguments = commandLine.Substring(5);

            // Tries the value as a login name first, then as an email address; either way the
            // account's Username is what PASS checks.
            UserAccount userAccount = _userAuthentication.GetUser(commandArguments)
                                      ?? _userAuthentication.GetUserByEmailAddress(commandArguments);

            if (userAccount != null)
            {
                _userName = userAccount.Username;
                AddResponseToBuffer(string.Format("+OK {0} send password\r\n", _userName), true);
            }
            else
            {
                // An earlier USER's name is not kept, so a following PASS signs in to no account.
                _userName = string.Empty;
                AddResponseToBuffer("-ERR Unknown user.\r\n", true);
            }
        }

        /// <summary>
        /// The PASS argument starts after "PASS " and keeps any further spaces as part of the
        /// password.
        /// </summary>
        private void HandlePassCommand(string commandLine)
        {
            string password = commandLine.Substring(5);
            // Checks against the name saved by the last USER (none after an unknown one); on
            // success _emailAddress is filled and used to open the store.
            if (_userAuthentication.IsValidUser(_userName, password, out _emailAddress))
            {
                // The store is looked up by the email address IsValidUser returned, not by the
                // name the client sent.
                Dictionary<int, IMailDropItem> mailDropItems = _mailStoreFactory.GetUserMailStore(_emailAddress).MailDrop;

                _userMailDrop = new Pop3MailDrop(mailDropItems);

                // Set once the mail drop is open; if opening throws, the session stays signed out.
                _authenticated = true;

                AddResponseToBuffer(string.Format("+OK maildrop has {0} messages ({1} octets)\r\n",
                                              _userMailDrop.MessageCount, _userMailDrop.MailBoxSize), true);
            }
            else
            {
                AddResponseToBuffer("-ERR Invalid password\r\n", true);
            }
        }

        private void HandleStatCommand()
        {
            if (_authenticated)
            {
                AddResponseToBuffer(_userMailDrop.Stat(), true);
            }
            else
            {
                SendNotAuthorisedResponse();
            }
        }

        private void HandleRsetCommand()
        {
            if (_authenticated)
            {
                AddResponseToBuffer(_userMailDrop.Rset(), true);
            }
            else
            {
                SendNotAuthorisedResponse();
            }
        }

        /// <summary>
        /// The finished flag is set before the reply is queued, so the host sees IsProtocolFinished
        /// and can still Read the final reply.
        /// </summary>
        private void HandleQuitCommand()
        {
            _quitting = true;

            if (_authenticated)
            {
                // Signed in, QUIT commits the DELE flags through Update and reports what remains.
                AddResponseToBuffer(_userMailDrop.Update(), true);
            }
            else
            {
                AddResponseToBuffer(string.Format("+OK {0} Pop3 Service signing off\r\n", Environment.MachineName), true);
            }
        }

        private void HandleDeleCommand(string commandLine)
        {
            if (_authenticated)
            {
                // int.Parse throws on a non-numeric argument, and the catch in ProcessCommandLine
                // turns that into an "-ERR Internal Error" reply.
                int msgNumber = int.Parse(commandLine.Substring(5));
                AddResponseToBuffer(_userMailDrop.Dele(msgNumber), true);
            }
            else
            {
                SendNotAuthorisedResponse();
            }
        }

        private void HandleUidlCommand()
        {
            if (_authenticated)
            {
                AddResponseToBuffer(_userMailDrop.Uidl(), true);
            }
            else
            {
                SendNotAuthorisedResponse();
            }
        }

        private void HandleUidlCommand(string commandLine)
        {
            if (_authenticated)
            {
                // Same parsing as DELE: a bad number surfaces through the catch in
                // ProcessCommandLine.
                int msgNumber = int.Parse(commandLine.Substring(5));
                AddResponseToBuffer(_userMailDrop.Uidl(msgNumber), true);
            }
            else
            {
                SendNotAuthorisedResponse();
            }
        }

        private void HandleListCommand()
        {
            if (_authenticated)
            {
                AddResponseToBuffer(_userMailDrop.List(), true);
            }
            else
            {
                SendNotAuthorisedResponse();
            }
        }

        private void HandleListCommand(string commandLine)
        {
            if (_authenticated)
            {
                int msgNumber;
                // TryParse gives a specific -ERR reply for a bad number instead of going through
                // the exception path.
                if (int.TryParse(commandLine.Substring(5), out msgNumber))
                {
                    AddResponseToBuffer(_userMailDrop.List(msgNumber), true);
                }
                else
                {
                    AddResponseToBuffer("-ERR Invalid message number parameter\r\n", true);
                }
            }
            else
            {
                SendNotAuthorisedResponse();
            }
        }

        /// <summary>
        /// Checks sign-in, then the number, then existence, each failing with its own reply before
        /// any message data is queued.
        /// </summary>
        private void HandleRetrCommand(string commandLine)
        {
            if (!_authenticated)
            {
                SendNotAuthorisedResponse();
                return;
            }

            int msgNumber;
            if (!int.TryParse(commandLine.Substring(5), out msgNumber))
            {
                AddResponseToBuffer("-ERR Invalid message number parameter\r\n", true);
                return;
            }

            IMailDropItem email = _userMailDrop.Retr(msgNumber);
            if (email != null)
            {
                // The octet count comes from Mail.Size, not from the bytes actually queued after
                // dot-stuffing.
                AddResponseToBuffer(string.Format("+OK {0} octets\r\n", email.Mail.Size), true);
                SendEmailDataToClient(email);
            }
            else
            {
                AddResponseToBuffer("-ERR No such message\r\n", true);
            }
        }

        /// <summary>
        /// Needs exactly "TOP msg n" with msg at least 1 and n at least 0, then sends the headers
        /// plus the first n body lines.
        /// </summary>
        private void HandleTopCommand(string commandLine)
        {
            if (!_authenticated)
            {
                SendNotAuthorisedResponse();
                return;
            }

            // Empty entries are dropped, so several spaces between arguments still yield three
            // parts.
            var commandParams = commandLine.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            if (commandParams.Length != 3)
            {
                AddResponseToBuffer("-ERR Invalid arguments\r\n", true);
                return;
            }

            int msgNumber;
            if (!int.TryParse(commandParams[1], out msgNumber))
            {
                AddResponseToBuffer("-ERR Invalid message-number argument\r\n", true);
                return;
            }

            if (msgNumber < 1)
            {
                AddResponseToBuffer("-ERR Invalid message-number argument\r\n", true);
                return;
            }

            int numberOfLines;
            if (!int.TryParse(commandParams[2], out numberOfLines))
            {
                AddResponseToBuffer("-ERR Invalid number-of-lines argument\r\n", true);
                return;
            }

            if (numberOfLines < 0)
            {
                AddResponseToBuffer("-ERR Invalid number-of-lines argument\r\n", true);
                return;
            }

            IMailDropItem email = _userMailDrop.Retr(msgNumber);
            if (email != null)
            {
                AddResponseToBuffer("+OK top of message follows\r\n", true);
                SendEmailDataToClient(email, numberOfLines);
            }
            else
            {
                AddResponseToBuffer("-ERR No such message\r\n", true);
            }
        }

        /// <summary>
        /// Streams the whole message line by line and ends it with the lone dot line.
        /// </summary>
        private void SendEmailDataToClient(IMailDropItem emailItem)
        {
            Logger.Debug("Sending complete email data...");

            LineReader mailReader = new LineReader(emailItem.Mail.EmailData);
            byte[] lineBytes;
            while ((lineBytes = mailReader.ReadLine()) != null)
            {
                // Byte-stuffing: a line that starts with '.' gets a second '.' in front so the
                // client does not mistake it for the terminator.
                if (lineBytes.Length > 0 && lineBytes[0] == AsciiFullstop)
                {
                    AddResponseToBuffer(new[] { AsciiFullstop });
                }
                AddResponseToBuffer(lineBytes);
                AddResponseToBuffer(_newLineBytes);
            }
            // Queued without logging like the body; this dot line is the end marker the client
            // waits for.
            AddResponseToBuffer(".\r\n", false);
            Logger.Debug("Email data sent to client.");
        }

        /// <summary>
        /// Sends all header lines, the blank separator and then body lines up to the limit; e.g.
        /// with n = 2 it sends headers, the blank line, two body lines and stops, and with n = 0 it
        /// stops right after the blank line.
        /// </summary>
        private void SendEmailDataToClient(IMailDropItem emailItem, int numberOfLines)
        {
            Logger.Debug(string.Format("Sending TOP {0} lines of email...", numberOfLines));

            LineReader mailReader = new LineReader(emailItem.Mail.EmailData);
            byte[] lineBytes;

            bool headerPartMet = false;
            long numberOfEmailBodyLinesSent = 0;

            while ((lineBytes = mailReader.ReadLine()) != null)
            {
                if (lineBytes.Length >= 1 && lineBytes[0] == AsciiFullstop)
                {
                    AddResponseToBuffer(new[] { AsciiFullstop });
                }

                // Counting happens before the blank line sets the flag, so the separator itself is
                // never counted as a body line.
                if (headerPartMet)
                {
                    numberOfEmailBodyLinesSent++;
                }

                if (!headerPartMet && lineBytes.Length == 0)
                {
                    headerPartMet = true;
                }

                AddResponseToBuffer(lineBytes);
                AddResponseToBuffer(_newLineBytes);


                // Checked after the line is queued, so the line that reaches the limit is still
                // sent; a message with no blank line is sent in full.
                if (headerPartMet && numberOfEmailBodyLinesSent >= numberOfLines) break;
            }
            AddResponseToBuffer(".\r\n", false);
            Logger.Debug("Email data sent to client.");
        }

        private void SendNotAuthorisedResponse()
        {
            AddResponseToBuffer("-ERR Not Authorised.\r\n", true);
        }

        #region IProtocolHandler Members

        /// <summary>
        /// True once QUIT has been handled, whether or not the user signed in.
        /// </summary>
        public bool IsProtocolFinished
        {
            get { return _quitting; }
        }

        /// <summary>
        /// Returns one queued line with CR LF put back, or null when nothing is waiting, so the
        /// caller keeps calling until null.
        /// </summary>
        public byte[] Read()
        {
            string response = _responseBuffer.ReadLine();

            if (response != null)
            {
                return _encoding.GetBytes(string.Format("{0}\r\n", response));
            }

            return null;
        }

        /// <summary>
        /// Drains every complete line now, so several commands arriving in one read are handled in
        /// order.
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

        #endregion
    }
}
