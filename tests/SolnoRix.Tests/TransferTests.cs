/*
 * Runs whole transfers between EmailTransferClient and an in-process EmailTransferServer, then
 * checks what landed in the ship's mail stores, its transfer folders and the server's installation
 * folder. The server is started once per test process on a fixed net.tcp port under a static lock;
 * each test instance then points the service's static data folder at its own temp folder, restores
 * the upload limit, clears the ship's user database and transfer folders, and writes the users.xml
 * the server hands out. NewClient builds a client from settings carrying this instance's
 * installation id, and Transfer starts one transfer and blocks until TransferComplete. Tests
 * therefore arrange server queues, partial files and credit first, run one or more transfers, and
 * inspect files and the errors gathered from TransferError.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using EmailTransferServer;
using SolnoRix.Client.MailServer;
using SolnoRix.Client.MailServer.Configuration;
using SolnoRix.Client.MailServer.Data;
using SolnoRix.Client.MailServer.EmailStorage;
using SolnoRix.Client.MailServer.Transfer;
using SolnoRix.Client.Satellite;
using SolnoRix.Configuration;
using SolnoRix.Email;
using SolnoRix.EmailTransfer.Interface.DTO;
using SolnoRix.Zip;
using Xunit;

namespace SolnoRix.Tests
{
    /// <summary>
    /// Runs whole transfers through EmailTransferClient against the shore stand-in, over the mail
    /// server's own data folder.
    /// </summary>
    public class TransferTests
    {
        /// <summary>
        /// The server outlives any single test instance, so whether it has been started is kept in
        /// a static flag guarded by this lock.
        /// </summary>
        private static readonly object ShoreLock = new object();
        private static bool _shoreStarted;

        /// <summary>
        /// A new installation id per test gives every test its own folder on the server side.
        /// </summary>
        private readonly Guid _installation = Guid.NewGuid();
        private readonly DirectoryInfo _shore = TestUtil.NewTempFolder();
        private readonly MailServerDataFolder _data = new MailServerDataFolder();
        private readonly string _alice = $"alice-{Guid.NewGuid():N}@ship.example";
        private readonly string _bob = $"bob-{Guid.NewGuid():N}@ship.example";
        private readonly List<string> _errors = new List<string>();

        public TransferTests()
        {
            lock (ShoreLock)
            {
                if (!_shoreStarted)
                {
                    // The fixed port 18731 is also the address the refused-address test expects to
                    // succeed.
                    EmailTransferServer.Program.Start(_shore.FullName, "net.tcp://127.0.0.1:18731/EmailTransferService", long.MaxValue);
                    _shoreStarted = true;
                }
            }
            // These are static, so each test resets them; TooLargeMailIsDeletedWithANotice lowers
            // the limit and would otherwise affect the tests after it.
            EmailTransferService.DataFolder = _shore.FullName;
            EmailTransferService.MaxUploadBytes = long.MaxValue;
            // With the ship's user database removed, the synchronisation step decides alone which
            // accounts exist after a transfer.
            File.Delete(Path.Combine(_data.DataFolder.FullName, "UserAccountDb.xml"));
            foreach (var file in _data.TransferInDirectory.GetFiles().Concat(_data.TransferOutDirectory.GetFiles()))
            {
                file.Delete();
            }
            // The accounts the server offers for this installation; only the first is a client
            // admin.
            var users = new List<UserDTO>
            {
                new UserDTO { UserName = "alice", Password = "apw", EmailAddress = _alice, IsClientAdmin = true },
                new UserDTO { UserName = "bob", Password = "bpw", EmailAddress = _bob }
            };
            using (var stream = File.Create(Path.Combine(Installation.FullName, "users.xml")))
            {
                new XmlSerializer(typeof(List<UserDTO>)).Serialize(stream, users);
            }
        }

        /// <summary>
        /// CreateDirectory returns the folder whether or not it exists, so every read gives an
        /// existing installation folder.
        /// </summary>
        internal DirectoryInfo Installation => Directory.CreateDirectory(Path.Combine(_shore.FullName, _installation.ToString()));

        internal IMailStore Store(string address) => new MailStore(address, _data.MailStoreDirectory);

        internal void QueueAtShore(string user, string name, string body)
        {
            // Server-side inbound mail lives under queue/<address>; the name becomes both file
            // name and subject, so the listing order follows the names.
            var folder = Directory.CreateDirectory(Path.Combine(Installation.FullName, "queue", user));
            File.WriteAllText(Path.Combine(folder.FullName, name + ".eml"), $"From: office@shore.example\r\nTo: {user}\r\nSubject: {name}\r\n\r\n{body}\r\n");
        }

        private void SendFromShip(string body)
        {
            // The x-sender and x-receiver headers carry the sender and recipient of the outbound
            // mail.
            var mail = $"x-sender: {_alice}\r\nx-receiver: office@shore.example\r\nFrom: {_alice}\r\nTo: office@shore.example\r\nSubject: report\r\n\r\n{body}\r\n";
            Store(_alice).StoreOutboundEmail(new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(mail))));
        }

        private static string RandomText(int length)
        {
            // A fixed seed of 1 makes every call return the same lowercase letters for a given
            // length.
            var random = new Random(1);
            return new string(Enumerable.Range(0, length).Select(i => (char)random.Next('a', 'z' + 1)).ToArray());
        }

        internal EmailTransferClient NewClient(TerminalType terminal = TerminalType.DirectConnection, int fleetBroadbandPort = 5454)
        {
            var file = TestUtil.CopyShippedFile(MailServerSettings.InitialSettingsFileName);
            var settings = new MailServerSettings(new ConfigurationReaderWriter(file));
            settings.InstallationIdentifier = new InstallationId(_installation);
            settings.SatelliteConfiguration.SatelliteTerminalType = terminal;
            settings.SatelliteConfiguration.FleetBroadBandIpPort = fleetBroadbandPort;
            settings.Save();
            // Settings are saved and read back through a new ConfigurationReaderWriter, so the
            // client gets the values as loaded from the file.
            var client = new EmailTransferClient(new MailServerSettings(new ConfigurationReaderWriter(file)), new TerminalControllerFactory());
            client.TransferError += (s, e) => _errors.Add(e.StatusMessage);
            return client;
        }

        private void Transfer(EmailTransferClient client, TransferType type = TransferType.SendAndReceiveEmails)
        {
            var done = new ManualResetEventSlim();
            // Kept in a variable so it can be removed after the wait; a later Transfer on the same
            // client then sets only its own event.
            EventHandler complete = (s, e) => done.Set();
            client.TransferComplete += complete;
            client.StartTransfer(type);
            // Allows 60 seconds for the transfer before the test fails with the given message.
            Assert.True(done.Wait(60000), "the transfer did not complete");
            client.TransferComplete -= complete;
            // Once TransferComplete has fired the client must no longer report a transfer in
            // progress.
            Assert.False(client.IsTransferInProgress);
        }

        [Fact]
        public void TransferSynchronisesUsersDownloadsAndUploads()
        {
            QueueAtShore(_bob, "welcome", "Hello Bob");
            SendFromShip("position 51N");
            // Credit for the sender lets the upload go through; without it the mail stays queued,
            // as InsufficientCreditKeepsMailQueuedWithOneNotice shows.
            EmailTransferService.GiveCredit(_alice);
            var client = NewClient();

            Transfer(client);

            Assert.Empty(_errors);
            // Both accounts from users.xml should now exist on the ship.
            Assert.Equal(new[] { "alice", "bob" }, ServerController.GetUserDatabase().ListUserAccounts().Select(u => u.Username).OrderBy(n => n));
            Assert.Contains("Hello Bob", File.ReadAllText(Assert.Single(Store(_bob).InboxEmails).FullName));
            // The server's queue is empty once the download was accepted.
            Assert.Empty(Directory.GetFiles(Path.Combine(Installation.FullName, "queue", _bob)));
            // The upload is stored under received/<sender address> as the zip file sent.
            var uploaded = Assert.Single(Directory.GetFiles(Path.Combine(Installation.FullName, "received", _alice)));
            Assert.Contains("position 51N", EmailParser.ParseZippedEmailFile(new FileInfo(uploaded)).Body);
            Assert.Empty(_data.TransferOutDirectory.GetFiles());
            // A sent mail leaves the transfer-out folder and lands in the sender's sent items.
            Assert.Equal(1, Store(_alice).SentItemsEmailCount);

            // A second transfer on the same client must deliver newly queued mail as well.
            QueueAtShore(_bob, "second", "Again");
            Transfer(client);
            Assert.Equal(2, Store(_bob).InboxEmailCount);
        }

        [Fact]
        public void RefusedAddressIsSkippedAndTheWorkingOneIsTriedFirstNextTime()
        {
            const string refused = "net.tcp://127.0.0.1:18730/EmailTransferService";
            const string working = "net.tcp://127.0.0.1:18731/EmailTransferService";
            // Port 18730 has no listener, so the saved address is tried first and refused.
            ServerAddressListHelper.SaveLastKnownGoodTransferServiceAddress(refused);
            QueueAtShore(_bob, "welcome", "Hello Bob");

            Transfer(NewClient());

            // The refusal is reported once and the transfer still completes through the working
            // address.
            Assert.Contains("Connection refused", Assert.Single(_errors));
            Assert.Equal(1, Store(_bob).InboxEmailCount);
            // Reload reads the settings from disk again, so the list reflects what the transfer
            // persisted rather than values held in memory.
            SolnoRix.Client.MailServer.Properties.Settings.Default.Reload();
            Assert.Equal(new[] { working, refused }, ServerAddressListHelper.GetServerAddressList());
        }

        /// <summary>
        /// The service saves the last good address under its own exe and config; each run loads
        /// them in a new app domain, as mono-service does, so the second run is the service after
        /// a restart.
        /// </summary>
        [Fact]
        public void LastGoodAddressIsTriedFirstAfterTheServiceRestarts()
        {
            const string second = "net.tcp://localhost:8731/EmailTransferService";
            RunAsTheService(() => ServerAddressListHelper.SaveLastKnownGoodTransferServiceAddress(second));
            // Each call runs in its own app domain, so the value read in the second comes from the
            // saved settings, not from memory.
            Assert.Equal(second, RunAsTheService(() => AppDomain.CurrentDomain.SetData("result", ServerAddressListHelper.GetServerAddressList().First())));
        }

        private static object RunAsTheService(CrossAppDomainDelegate run)
        {
            // The service executable is found three levels above the test output, in a bin folder
            // beside it.
            var exe = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "bin", "SolnoRix.Client.MailServer.Service.exe"));
            // Using the service's own .config makes settings load and save as they do for the
            // service.
            var domain = AppDomain.CreateDomain("SolnoRix.Tests", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = exe + ".config" });
            try
            {
                // Runs the service assembly's entry point in the new domain before the callback.
                domain.ExecuteAssembly(exe);
                // The callback runs inside the new domain; a result comes back only through
                // SetData on "result".
                domain.DoCallBack(run);
                return domain.GetData("result");
            }
            finally
            {
                // Unloaded in finally so no domain is left behind when the callback throws.
                AppDomain.Unload(domain);
            }
        }

        [Theory]
        [InlineData(TerminalType.AutomaticConnection)]
        [InlineData(TerminalType.IridiumOpenPort)]
        [InlineData(TerminalType.InmarsatFleetBroadBand)]
        [InlineData(TerminalType.RasConnection)]
        public void EachTerminalTypeRunsTheTransfer(TerminalType terminal)
        {
            QueueAtShore(_bob, "welcome", "Hello Bob");
            // Started for every terminal type; its port goes into the settings through NewClient.
            var fbb = FleetBroadbandTerminal.Program.Start(0);
            var statuses = new List<string>();
            var client = NewClient(terminal, ((System.Net.IPEndPoint)fbb.LocalEndpoint).Port);
            client.TransferStatus += (s, e) => statuses.Add(e.StatusMessage);
            try
            {
                Transfer(client);
            }
            finally
            {
                fbb.Stop();
            }

            Assert.Empty(_errors);
            Assert.Equal(1, Store(_bob).InboxEmailCount);
            // Substring(29) drops the 29-character prefix "Satellite Connection Status: ", leaving
            // just the status name.
            Assert.Equal(new[] { "Initialising", "Initialised", "Connecting", "Connected", "Disconnecting", "Disconnected", "Closed", "Disposed" },
                statuses.Where(m => m.StartsWith("Satellite Connection Status: ")).Select(m => m.Substring(29)));
        }

        [Fact]
        public void TerminalThatCannotBeMadeEndsTheTransfer()
        {
            // 70000 is above the highest TCP port, 65535, so the terminal cannot be set up and the
            // transfer must end with an error mentioning the port.
            var client = NewClient(TerminalType.InmarsatFleetBroadBand, 70000);

            Transfer(client);

            Assert.Contains(_errors, e => e.Contains("port"));
        }

        /// <summary>
        /// The earlier transfer's flag is set as a chunk timeout leaves it; the next transfer's
        /// first upload sends no chunk (no credit).
        /// </summary>
        [Fact]
        public void EarlierChunkTimeoutBringsNoRetryIntoTheNextTransfer()
        {
            SendFromShip("one");
            var client = NewClient();
            // The private transfer state is reached by field name; setting the flag leaves the
            // client as an earlier chunk timeout would.
            var state = (EmailTransferState)typeof(EmailTransferClient).GetField("_transferState", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(client);
            state.UploadEmailDataTimedOut = true;
            var statuses = new List<string>();
            client.TransferStatus += (s, e) => statuses.Add(e.StatusMessage);

            Transfer(client);

            // No credit was given, so the upload sends no chunk, and the old flag must not cause a
            // retry.
            Assert.DoesNotContain("Retrying transfer", statuses);
        }

        [Fact]
        public void InboundChoicesReachTheServerAtTheNextSession()
        {
            // The a-, b- and c- prefixes fix the listing order checked below.
            QueueAtShore(_bob, "a-normal", "n");
            QueueAtShore(_bob, "b-unwanted", "u");
            QueueAtShore(_bob, "c-urgent", "h");
            var client = NewClient();
            IList<InboundQueueEmailDTO> listed = null;
            client.InboundEmailListingComplete += (s, e) => listed = e.Emails;

            // A listing-only transfer reports the server's queue and downloads nothing, as the
            // empty inbox confirms.
            Transfer(client, TransferType.GetInboundEmailListing);
            Assert.Equal(new[] { "a-normal", "b-unwanted", "c-urgent" }, listed.Select(m => m.Subject));
            Assert.Equal(0, Store(_bob).InboxEmailCount);

            // The choices are held by the client and sent at the next session: the high-priority
            // mail must download first and the unwanted one not at all.
            client.IncomingEmailIsUnwanted(listed[1]);
            client.IncomingEmailIsHighPriority(listed[2]);
            var order = new List<string>();
            client.FileDownloadStarting += (s, e) => order.Add(e.FileName);
            Transfer(client);

            Assert.Empty(_errors);
            Assert.Equal(new[] { "c-urgent.zip", "a-normal.zip" }, order);
            Assert.Equal(2, Store(_bob).InboxEmailCount);
        }

        [Fact]
        public void PartialDownloadResumes()
        {
            QueueAtShore(_bob, "big", RandomText(20000));
            // The zip is built from this file in a zipped/<address> folder, and its first 5000
            // bytes are written to the ship's transfer-in folder as a partial download.
            var eml = new FileInfo(Path.Combine(Installation.FullName, "queue", _bob, "big.eml"));
            var zip = ZipEmailFileUtility.ZipEmailFile(eml, Directory.CreateDirectory(Path.Combine(Installation.FullName, "zipped", _bob)).FullName);
            File.WriteAllBytes(Path.Combine(_data.TransferInDirectory.FullName, zip.Name), File.ReadAllBytes(zip.FullName).Take(5000).ToArray());
            var text = File.ReadAllText(eml.FullName);
            var client = NewClient();
            var firstOffsets = new List<long>();
            client.FileDownloadProgress += (s, e) => firstOffsets.Add(e.CurrentBytePosition);

            Transfer(client);

            Assert.Empty(_errors);
            // The first reported position is 5000 bytes already on disk plus one chunk of up to
            // 8192 bytes, e.g. 13192, or the whole zip length if it is shorter.
            Assert.Equal(Math.Min(5000 + 8192, zip.Length), firstOffsets.First());
            // The delivered mail must equal the server's original text, so the resumed bytes
            // joined correctly.
            Assert.Equal(text, File.ReadAllText(Assert.Single(Store(_bob).InboxEmails).FullName));
        }

        [Fact]
        public void UploadResumesFromTheServersOffset()
        {
            var source = new FileInfo(Path.Combine(TestUtil.NewTempFolder().FullName, "queued.eml"));
            File.WriteAllText(source.FullName, $"x-sender: {_alice}\r\nx-receiver: office@shore.example\r\nSubject: big\r\n\r\n{RandomText(6000)}\r\n");
            var zip = ZipEmailFileUtility.ZipEmailFile(source, _data.TransferOutDirectory.FullName);
            var original = File.ReadAllBytes(zip.FullName);
            var received = Directory.CreateDirectory(Path.Combine(Installation.FullName, "received", _alice));
            // The server already holds the first 2500 bytes of the upload.
            File.WriteAllBytes(Path.Combine(received.FullName, zip.Name), original.Take(2500).ToArray());
            EmailTransferService.GiveCredit(_alice);
            var client = NewClient();
            var offsets = new List<long>();
            client.FileUploadProgress += (s, e) => offsets.Add(e.CurrentBytePosition);

            Transfer(client);

            Assert.Empty(_errors);
            // A first position past 2500 shows the upload resumed from the server's offset rather
            // than from zero.
            Assert.Equal(3500, offsets.First());
            // The server's copy must match the original zip byte for byte.
            Assert.Equal(original, File.ReadAllBytes(Path.Combine(received.FullName, zip.Name)));
            Assert.Empty(_data.TransferOutDirectory.GetFiles());
        }

        [Fact]
        public void InsufficientCreditKeepsMailQueuedWithOneNotice()
        {
            // No credit is given for these two mails.
            SendFromShip("one");
            SendFromShip("two");

            Transfer(NewClient());

            // Both mails stay queued, yet the sender gets a single notice.
            Assert.Equal(2, _data.TransferOutDirectory.GetFiles("*.zip").Length);
            var notice = EmailParser.ParseEmailFile(Assert.Single(Store(_alice).InboxEmails));
            Assert.Contains("insufficient credit", notice.Subject);
            Assert.Equal("postmaster@ship.local", notice.XSender);
        }

        [Fact]
        public void TooLargeMailIsDeletedWithANotice()
        {
            // A 10-byte limit is smaller than any zipped mail, so the upload is refused as too
            // large.
            EmailTransferService.MaxUploadBytes = 10;
            EmailTransferService.GiveCredit(_alice);
            SendFromShip("too big");

            Transfer(NewClient());

            // The refused mail is removed from the queue and a notice goes to the sender's inbox.
            Assert.Empty(_data.TransferOutDirectory.GetFiles());
            Assert.Contains("too large", EmailParser.ParseEmailFile(Assert.Single(Store(_alice).InboxEmails)).Subject);
        }

        [Fact]
        public void UserGoneFromTheServerLosesItsMailStore()
        {
            var carol = $"carol-{Guid.NewGuid():N}@ship.example";
            // This account exists only on the ship and is absent from users.xml, so
            // synchronisation must remove the account and its mail store folder.
            ServerController.GetUserDatabase().SaveUser(new UserAccount("carol", "cpw", carol, false, 0m));
            Store(carol).StoreInboundEmail(new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes("Subject: x\r\n\r\ny\r\n"))));

            Transfer(NewClient());

            Assert.Null(ServerController.GetUserDatabase().GetUser("carol"));
            Assert.False(Directory.Exists(Path.Combine(_data.MailStoreDirectory.FullName, carol)));
        }
    }
}
