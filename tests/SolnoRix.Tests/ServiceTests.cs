/*
 * Starts the mail server as the service runs it and checks its POP3 and SMTP listeners and its
 * control service. RunningServer writes working settings with free ports into the server's data
 * folder, removes the auto file transfer working settings, then starts ServerController; disposing
 * it stops the server once. ServiceTests owns one RunningServer and stops it mid-test to see the
 * listeners close. ControlServiceTests shares one RunningServer through an xUnit class fixture,
 * while every test instance resets the user database and the outbound queue folder before working
 * through the control client's proxy.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using SolnoRix.Client.MailServer;
using SolnoRix.Client.MailServer.Admin.MailServerControl;
using SolnoRix.Client.MailServer.Configuration;
using SolnoRix.Client.MailServer.Data;
using SolnoRix.Client.MailServer.EmailStorage;
using SolnoRix.Configuration;
using SolnoRix.Email;
using SolnoRix.EmailTransfer.Interface.DTO;
using SolnoRix.Zip;
using Xunit;

namespace SolnoRix.Tests
{
    /// <summary>
    /// The mail server as the service runs it: ServerController over the mail server's data
    /// folder, with its POP3 and SMTP servers on free ports and its control service at the tests'
    /// control address.
    /// </summary>
    public sealed class RunningServer : IDisposable
    {
        /// <summary>
        /// The ports are picked when the object is created, before the constructor saves them into
        /// the settings.
        /// </summary>
        public readonly MailServerDataFolder Data = new MailServerDataFolder();
        public readonly ServerController Server = new ServerController();
        public readonly int Pop3Port = TestUtil.FreePort();
        public readonly int SmtpPort = TestUtil.FreePort();
        /// <summary>
        /// Makes Dispose run once, so a test can stop the server early and the using block's later
        /// Dispose does nothing.
        /// </summary>
        private bool _stopped;

        public RunningServer()
        {
            // The working settings file lives in the server's data folder and is overwritten from
            // the shipped initial settings on every construction.
            var settingsFile = Path.Combine(Data.DataFolder.FullName, MailServerSettings.WorkingSettingsFileName);
            TestUtil.CopyShippedFile(MailServerSettings.InitialSettingsFileName, settingsFile);
            var settings = new MailServerSettings(new ConfigurationReaderWriter(settingsFile));
            settings.LocalPop3Port = Pop3Port;
            settings.LocalSmtpPort = SmtpPort;
            settings.Save();
            // Deleting it lets ServiceStartsItsServersAndStopsThem check that Start writes it
            // again.
            File.Delete(AutoFileTransferSettings.WorkingSettingsFile.FullName);
            // Start comes last so the server reads the saved free ports.
            Server.Start();
        }

        public void Dispose()
        {
            if (!_stopped)
            {
                Server.Stop();
                _stopped = true;
            }
        }
    }

    public class ServiceTests
    {
        /// <summary>
        /// Connects, returns the first line the server sends and closes the connection; it throws
        /// SocketException when nothing listens, which the stop checks rely on.
        /// </summary>
        private static string Greeting(int port)
        {
            using (var client = new TcpClient("127.0.0.1", port))
            {
                return new StreamReader(client.GetStream()).ReadLine();
            }
        }

        [Fact]
        public void ServiceStartsItsServersAndStopsThem()
        {
            using (var running = new RunningServer())
            {
                Assert.True(AutoFileTransferSettings.WorkingSettingsFile.Exists);
                // A POP3 server greets with +OK and an SMTP server with 220.
                Assert.StartsWith("+OK", Greeting(running.Pop3Port));
                Assert.StartsWith("220", Greeting(running.SmtpPort));
                var client = new MailServerControlClient(MailServerControl.ServiceAddress);
                // Any answer shows the control service is reachable; no transfer has been started,
                // so false is expected.
                Assert.False(client.MailServerControlProxy.IsTransferInProgress());

                // Stops the servers here; the using block's own Dispose is then skipped through
                // _stopped.
                running.Dispose();
                // A refused connection on each port shows both listeners are closed.
                Assert.Throws<SocketException>(() => Greeting(running.Pop3Port));
                Assert.Throws<SocketException>(() => Greeting(running.SmtpPort));
            }
        }
    }

    /// <summary>
    /// xUnit builds a new instance for every test but passes the same RunningServer to each, so the
    /// constructor resets shared state before every test.
    /// </summary>
    public class ControlServiceTests : IClassFixture<RunningServer>
    {
        private readonly RunningServer _running;
        private readonly MailServerControlClient _client = new MailServerControlClient(MailServerControl.ServiceAddress);
        /// <summary>
        /// A unique address per instance keeps mail left by earlier tests or runs out of this
        /// test's counts.
        /// </summary>
        private readonly string _alice = $"alice-{Guid.NewGuid():N}@ship.example";

        public ControlServiceTests(RunningServer running)
        {
            _running = running;
            File.Delete(Path.Combine(running.Data.DataFolder.FullName, "UserAccountDb.xml"));
            // The user name is "alice-" plus the first eight hex digits of the address's GUID,
            // which begin at index 6 after the "alice-" prefix.
            ServerController.GetUserDatabase().SaveUser(new UserAccount("alice-" + _alice.Substring(6, 8), "apw", _alice, true, 0m));
            // Emptying the transfer-out folder leaves the outbound queue holding only what this
            // test adds.
            foreach (var file in running.Data.TransferOutDirectory.GetFiles())
            {
                file.Delete();
            }
        }

        /// <summary>
        /// A new MailStore over the server's mail store directory each call, so every read reflects
        /// the files on disk at that moment.
        /// </summary>
        private IMailStore Store(string address) => new MailStore(address, _running.Data.MailStoreDirectory);

        [Fact]
        public void UserAccountsAreListedWithTheirCounts()
        {
            // One inbound and one outbound mail should show as one inbox item, one outbox item and
            // no sent items.
            Store(_alice).StoreInboundEmail(new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes("Subject: a\r\n\r\nb\r\n"))));
            Store(_alice).StoreOutboundEmail(new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes("Subject: c\r\n\r\nd\r\n"))));

            var user = _client.MailServerControlProxy.ListUsers().Single(u => u.EmailAddress == _alice);
            Assert.Equal(1, user.InboxCount);
            Assert.Equal(1, user.OutboxCount);
            Assert.Equal(0, user.SentItemCount);
            // Follows from the true passed to the UserAccount built in the constructor.
            Assert.True(user.IsClientAdmin);
        }

        [Fact]
        public void OutboundQueueIsHeldReleasedStrippedForwardedAndDeleted()
        {
            var folder = TestUtil.NewTempFolder();
            var attachment = new FileInfo(Path.Combine(folder.FullName, "chart.bin"));
            File.WriteAllText(attachment.FullName, "chart data");
            var email = new MultiPartEmail { XSender = _alice, From = _alice, To = "office@shore.example", Subject = "Noon report", Body = "51N" };
            email.XReceivers.Add("office@shore.example");
            email.AddAttachment(attachment);
            var eml = new FileInfo(Path.Combine(folder.FullName, EmailFileName.GetNewUniqueEmailFileName()));
            using (var reader = email.GetEmailStream())
            {
                File.WriteAllText(eml.FullName, reader.ReadToEnd(), Utility.TextEncodingUtility.Latin1);
            }
            // Zipping straight into the transfer-out folder queues the mail for sending without
            // going through SMTP.
            ZipEmailFileUtility.ZipEmailFile(eml, _running.Data.TransferOutDirectory.FullName);
            var proxy = _client.MailServerControlProxy;

            var queued = Assert.Single(proxy.GetOutboundEmails());
            Assert.Equal("Noon report", queued.Subject);
            // The queued entry's owner is expected to come from the mail's X-Sender.
            Assert.Equal(_alice, queued.File.UserEmailAddress);

            // Holding moves the mail out of the outbound listing into the on-hold listing with the
            // Hold action; releasing brings it back.
            proxy.HoldOutboundEmail(queued);
            Assert.Empty(proxy.GetOutboundEmails());
            var held = Assert.Single(proxy.GetOutboundEmailsOnHold());
            Assert.Equal(OutboundQueueEmailAction.Hold, held.Action);
            proxy.ReleaseOutboundEmail(held);
            queued = Assert.Single(proxy.GetOutboundEmails());

            // The stripped mail is a new queued entry; its zip is unpacked and parsed to show the
            // attachment gone and the body kept.
            var stripped = proxy.StripAttachmentsFromOutboundEmail(queued);
            using (var stream = File.OpenRead(ZipEmailFileUtility.UnzipEmailFile(new FileInfo(Path.Combine(_running.Data.TransferOutDirectory.FullName, stripped.File.FileName)), folder.FullName).FullName))
            using (var message = new Dart.Mail.MailMessage(stream))
            {
                Assert.Empty(message.Attachments);
                Assert.Equal("51N", message.Text.Trim());
            }

            // Forwarding is expected to queue a new mail to the given address with an "FW: "
            // subject and the stripped mail attached whole as a message part.
            proxy.ForwardOutboundEmail(stripped, "captain@shore.example");
            var forwarded = proxy.GetOutboundEmails().Single(m => m.To == "captain@shore.example");
            Assert.Equal("FW: Noon report", forwarded.Subject);
            var forwardedEml = ZipEmailFileUtility.UnzipEmailFile(new FileInfo(Path.Combine(_running.Data.TransferOutDirectory.FullName, forwarded.File.FileName)), folder.FullName);
            var original = Assert.IsType<MimeKit.MessagePart>(Assert.Single(MimeKit.MimeMessage.Load(forwardedEml.FullName).Attachments)).Message;
            Assert.Equal("Noon report", original.Subject);
            Assert.Equal("51N", original.TextBody.Trim());

            // Deleting leaves only the forwarded mail queued and puts a deletion notice in the
            // sender's inbox.
            proxy.DeleteOutboundEmail(stripped);
            Assert.Equal(new[] { forwarded.File.FileName }, proxy.GetOutboundEmails().Select(m => m.File.FileName));
            var notice = EmailParser.ParseEmailFile(Assert.Single(Store(_alice).InboxEmails));
            Assert.Contains("was deleted from the outbound message queue", notice.Subject);
        }
    }
}
