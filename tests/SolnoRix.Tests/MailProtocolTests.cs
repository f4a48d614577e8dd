/*
 * Drives the local SMTP and POP3 servers over real TCP sockets and checks what they store. The
 * constructor writes a user database with two local accounts, opens a mail store factory in a
 * fresh temporary folder, and starts one listener per protocol on free ports. xUnit builds a new
 * instance for every test, so each test gets its own servers and store, and Dispose closes both
 * listeners. Commands go through the small Client class, and the stored files are then read
 * directly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using SolnoRix.Client.MailServer.Data;
using SolnoRix.Client.MailServer.EmailStorage;
using SolnoRix.Client.MailServer.Pop3;
using SolnoRix.Client.MailServer.Smtp;
using SolnoRix.Network.SocketServer;
using Xunit;

namespace SolnoRix.Tests
{
    public class MailProtocolTests : IDisposable
    {
        private readonly DirectoryInfo _root = TestUtil.NewTempFolder();
        private readonly XmlUserDatabase _users;
        private readonly MailStoreFactory _stores;
        private readonly Listener _smtp;
        private readonly Listener _pop3;
        /// <summary>
        /// Both ports come from TestUtil.FreePort in field initializers, which run before the
        /// constructor starts the listeners on them.
        /// </summary>
        private readonly int _smtpPort = TestUtil.FreePort();
        private readonly int _pop3Port = TestUtil.FreePort();

        public MailProtocolTests()
        {
            _users = new XmlUserDatabase(Path.Combine(_root.FullName, "UserAccountDb.xml"));
            _users.SaveUser(new UserAccount("alice", "apw", "alice@ship.example", false, 0m));
            _users.SaveUser(new UserAccount("bob", "bpw", "bob@ship.example", false, 0m));
            _stores = new MailStoreFactory(_root.CreateSubdirectory("MailStore"));
            _smtp = new Listener("SMTP", new SmtpServerProtocolHandlerFactory(_users, _stores));
            _smtp.Listen(_smtpPort);
            _pop3 = new Listener("POP3", new Pop3ServerProtocolHandlerFactory(_users, _stores));
            _pop3.Listen(_pop3Port);
        }

        public void Dispose()
        {
            _smtp.Close();
            _pop3.Close();
        }

        /// <summary>
        /// Minimal line-based client used for both protocols. It reads the server greeting as soon
        /// as it connects, so Greeting is ready to check.
        /// </summary>
        private sealed class Client : IDisposable
        {
            private readonly TcpClient _tcp;
            private readonly StreamReader _reader;
            private readonly Stream _stream;

            public Client(int port)
            {
                _tcp = new TcpClient("127.0.0.1", port);
                _stream = _tcp.GetStream();
                _reader = new StreamReader(_stream, Encoding.ASCII);
                Greeting = _reader.ReadLine();
            }

            public string Greeting { get; }

            /// <summary>
            /// Writes one command with CR LF and returns only the first reply line. Any further
            /// lines of a multi-line reply must be read with ReadBlock.
            /// </summary>
            public string Send(string line)
            {
                var bytes = Encoding.ASCII.GetBytes(line + "\r\n");
                _stream.Write(bytes, 0, bytes.Length);
                return _reader.ReadLine();
            }

            /// <summary>
            /// Reads the lines of a multi-line reply up to the lone dot that ends it. The dot
            /// itself is not returned, and dot-stuffed lines are kept as the server sent them.
            /// </summary>
            public List<string> ReadBlock()
            {
                var lines = new List<string>();
                string line;
                while ((line = _reader.ReadLine()) != ".")
                {
                    lines.Add(line);
                }
                return lines;
            }

            public void Dispose()
            {
                _tcp.Close();
            }
        }

        /// <summary>
        /// Sends one message with a Subject header and the given body through a full SMTP session.
        /// The DATA content and its closing dot go in one write, and only the reply to that write
        /// is checked. Body lines that start with a dot must already be doubled by the caller.
        /// </summary>
        private void SendMail(string from, string to, string body)
        {
            using (var smtp = new Client(_smtpPort))
            {
                smtp.Send("EHLO test");
                smtp.Send("MAIL FROM:<" + from + ">");
                smtp.Send("RCPT TO:<" + to + ">");
                smtp.Send("DATA");
                Assert.StartsWith("250", smtp.Send("Subject: test\r\n\r\n" + body + "\r\n."));
                smtp.Send("QUIT");
            }
        }

        /// <summary>
        /// One local and one remote recipient share one transaction. The local copy goes to the
        /// recipient's inbox and the remote one to the sender's outbox, and both files must hold
        /// the same text.
        /// </summary>
        [Fact]
        public void SmtpStoresLocalMailInInboxAndRemoteMailInOutbox()
        {
            using (var smtp = new Client(_smtpPort))
            {
                Assert.StartsWith("220", smtp.Greeting);
                Assert.StartsWith("250", smtp.Send("HELO ship"));
                Assert.StartsWith("250", smtp.Send("MAIL FROM:<Alice@Ship.example>"));
                Assert.StartsWith("250", smtp.Send("RCPT TO:<bob@ship.example>"));
                Assert.StartsWith("250", smtp.Send("RCPT TO:<carol@shore.example>"));
                Assert.StartsWith("354", smtp.Send("DATA"));
                Assert.StartsWith("250", smtp.Send("Subject: hello\r\n\r\nline one\r\n..starts with a dot\r\n."));
                Assert.StartsWith("221", smtp.Send("QUIT"));
            }

            var inbox = File.ReadAllText(Assert.Single(_stores.GetUserMailStore("bob@ship.example").InboxEmails).FullName);
            // The stored file starts with envelope lines, with the sender kept in the case it was
            // given. The doubled dot sent in DATA is stored as a single dot.
            Assert.StartsWith("x-sender: Alice@Ship.example\r\nx-receiver: carol@shore.example\r\n", inbox);
            Assert.Contains("\r\n.starts with a dot\r\n", inbox);
            // The outbox is looked up by the lower-case address, although MAIL FROM used mixed
            // case.
            var outbox = Assert.Single(_stores.GetUserMailStore("alice@ship.example").OutboxEmails);
            Assert.Equal(inbox, File.ReadAllText(outbox.FullName));
        }

        /// <summary>
        /// Checks command order and sender rules. MAIL before EHLO, RCPT before MAIL, and DATA
        /// before RCPT all give 503. A sender that is not a local user gives 553, and a second MAIL
        /// in one transaction gives 503. VRFY is not offered and gives 502. RSET ends the
        /// transaction, so DATA is refused again.
        /// </summary>
        [Fact]
        public void SmtpRefusesOutOfOrderCommandsAndSendersNotLocal()
        {
            using (var smtp = new Client(_smtpPort))
            {
                Assert.StartsWith("503", smtp.Send("MAIL FROM:<alice@ship.example>"));
                smtp.Send("EHLO ship");
                Assert.StartsWith("503", smtp.Send("RCPT TO:<bob@ship.example>"));
                Assert.StartsWith("503", smtp.Send("DATA"));
                Assert.StartsWith("553", smtp.Send("MAIL FROM:<mallory@elsewhere.example>"));
                Assert.StartsWith("250", smtp.Send("MAIL FROM:<alice@ship.example>"));
                Assert.StartsWith("503", smtp.Send("MAIL FROM:<alice@ship.example>"));
                Assert.StartsWith("502", smtp.Send("VRFY bob"));
                Assert.StartsWith("250", smtp.Send("RSET"));
                Assert.StartsWith("503", smtp.Send("DATA"));
            }
            // No command sequence reached DATA, so no mail was stored.
            Assert.Equal(0, _stores.GetUserMailStore("bob@ship.example").InboxEmailCount);
        }

        /// <summary>
        /// Two messages are delivered over SMTP and then read back over POP3. A message marked with
        /// DELE is removed only at QUIT.
        /// </summary>
        [Fact]
        public void Pop3ListsTopsRetrievesAndDeletesAtQuit()
        {
            SendMail("alice@ship.example", "bob@ship.example", "first\r\n..dotted");
            SendMail("alice@ship.example", "bob@ship.example", "second");

            using (var pop = new Client(_pop3Port))
            {
                Assert.StartsWith("+OK", pop.Greeting);
                Assert.StartsWith("+OK", pop.Send("USER bob@ship.example"));
                Assert.StartsWith("+OK maildrop has 2 messages", pop.Send("PASS bpw"));
                Assert.StartsWith("+OK 2 ", pop.Send("STAT"));
                Assert.StartsWith("+OK 2 messages", pop.Send("LIST"));
                // Only the message numbers are compared, and they are sorted first, so the listing
                // order is not assumed.
                Assert.Equal(new[] { "1", "2" }, pop.ReadBlock().Select(l => l.Split(' ')[0]).OrderBy(n => n));
                Assert.StartsWith("+OK", pop.Send("UIDL"));
                Assert.Equal(2, pop.ReadBlock().Count);

                // TOP with zero lines returns the headers and the blank line that ends them, with
                // no body lines.
                Assert.StartsWith("+OK", pop.Send("TOP 1 0"));
                var top = pop.ReadBlock();
                Assert.Equal("", top.Last());
                Assert.Contains("x-sender: alice@ship.example", top);

                // The test does not assume which number each message got, so it retrieves both and
                // picks the one holding the line "first". The dotted line was stored with one dot
                // and is dot-stuffed again on the way out, so RETR shows ..dotted.
                var first = Enumerable.Range(1, 2).Select(n =>
                {
                    Assert.StartsWith("+OK", pop.Send("RETR " + n));
                    return new { n, lines = pop.ReadBlock() };
                }).Single(m => m.lines.Contains("first"));
                Assert.Contains("..dotted", first.lines);

                // After DELE the message can no longer be retrieved and STAT counts one, but the
                // file stays until QUIT, which reports one message remaining.
                Assert.StartsWith("+OK", pop.Send("DELE " + first.n));
                Assert.StartsWith("-ERR", pop.Send("RETR " + first.n));
                Assert.StartsWith("+OK 1 ", pop.Send("STAT"));
                Assert.StartsWith("+OK", pop.Send("NOOP"));
                Assert.StartsWith("+OK 1 messages remain", pop.Send("QUIT"));
            }

            // QUIT removed the deleted file, so only the second message is left.
            var remaining = Assert.Single(_stores.GetUserMailStore("bob@ship.example").InboxEmails);
            Assert.Contains("second", File.ReadAllText(remaining.FullName));
        }

        /// <summary>
        /// Commands fail before login, and an unknown user fails at USER. The local part alone is
        /// accepted as a user name. A wrong password leaves the session unauthenticated but lets
        /// PASS be tried again. After login, numbers that are out of range, zero or not numeric all
        /// give -ERR, as does TOP without its line count. RSET undoes DELE, so QUIT still finds one
        /// message.
        /// </summary>
        [Fact]
        public void Pop3RefusesUnknownUsersWrongPasswordsAndBadNumbers()
        {
            SendMail("alice@ship.example", "bob@ship.example", "only");
            using (var pop = new Client(_pop3Port))
            {
                Assert.StartsWith("-ERR", pop.Send("STAT"));
                Assert.StartsWith("-ERR Unknown user", pop.Send("USER nobody"));
                Assert.StartsWith("+OK", pop.Send("USER bob"));
                Assert.StartsWith("-ERR Invalid password", pop.Send("PASS wrong"));
                Assert.StartsWith("-ERR", pop.Send("LIST 1"));
                Assert.StartsWith("+OK", pop.Send("PASS bpw"));
                Assert.StartsWith("-ERR", pop.Send("RETR 5"));
                Assert.StartsWith("-ERR", pop.Send("RETR x"));
                Assert.StartsWith("-ERR", pop.Send("TOP 1"));
                Assert.StartsWith("-ERR", pop.Send("TOP 0 1"));
                Assert.StartsWith("-ERR", pop.Send("DELE 9"));
                Assert.StartsWith("-ERR", pop.Send("DELE x"));
                Assert.StartsWith("+OK", pop.Send("DELE 1"));
                Assert.StartsWith("+OK maildrop has 1 messages", pop.Send("RSET"));
                Assert.StartsWith("-ERR", pop.Send("XYZZY"));
                Assert.StartsWith("+OK 1 messages remain", pop.Send("QUIT"));
            }
        }
    }
}
