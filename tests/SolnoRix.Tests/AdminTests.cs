/*
 * Tests of the mail server admin tool: the control client's callback events, the startup form's
 * sign-in against a live control service and against a port with none, and the saving of the
 * signed-in address. StartControlService hosts one MailServerControlService on port 18733, and the
 * tests that need a live service call it first. Forms are created, read and driven on the UI
 * thread through UiTestUtil. ManualResetEventSlim waits stand between the test thread and events
 * raised from elsewhere.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using SolnoRix.Client.MailServer.Admin;
using SolnoRix.Client.MailServer.Admin.MailServerControl;
using SolnoRix.Client.MailServer.Admin.Properties;
using SolnoRix.Client.MailServer.Configuration;
using SolnoRix.Client.MailServer.Events;
using SolnoRix.Client.MailServer.MailServerControl;
using SolnoRix.Client.MailServer.Transfer;
using SolnoRix.Client.Satellite;
using SolnoRix.Configuration;
using SolnoRix.EmailTransfer.Interface.DTO;
using SolnoRix.Wcf;
using Xunit;

namespace SolnoRix.Tests
{
    public class AdminTests
    {
        private const string ControlAddress = "net.tcp://localhost:18733/MailServerControl";
        /// <summary>
        /// Guards _hostStarted, so tests that call StartControlService at the same time still
        /// create only one host on ControlAddress.
        /// </summary>
        private static readonly object HostLock = new object();
        private static bool _hostStarted;

        /// <summary>
        /// The mail server's own control service, hosted once on a port of its own.
        /// </summary>
        internal static void StartControlService()
        {
            lock (HostLock)
            {
                if (_hostStarted)
                {
                    return;
                }
                // The EmailTransferClient is built from settings read from a copy of the shipped
                // settings file. It is passed to the instance provider, through which the host
                // gets its service instances.
                var file = TestUtil.CopyShippedFile(MailServerSettings.InitialSettingsFileName);
                var transferClient = new EmailTransferClient(new MailServerSettings(new ConfigurationReaderWriter(file)), new TerminalControllerFactory());
                var config = new NetTcpServiceHostConfig { ServiceAddress = ControlAddress, MaxConcurrentCalls = 10, MaxConcurrentInstances = 10, MaxConcurrentSessions = 10 };
                new NetTcpServiceHost<MailServerControlService, IMailServerControl>(config, new MailServerControlInstanceProvider(transferClient)).StartService();
                _hostStarted = true;
            }
        }

        /// <summary>
        /// Invokes the callback interface on the client directly, so no server call is involved.
        /// The expected list pins which argument each event carries: FileUploadProgress("alice",
        /// "a.zip", 10, 5) must give "up 5", the fourth argument being CurrentBytePosition. It also
        /// requires the events to arrive in call order.
        /// </summary>
        [Fact]
        public void ClientRaisesAnEventForEachCallback()
        {
            StartControlService();
            var client = new MailServerControlClient(ControlAddress);
            var raised = new List<string>();
            var done = new ManualResetEventSlim();
            client.TransferStarting += (s, e) => raised.Add("starting");
            client.TransferStatus += (s, e) => raised.Add("status " + e.StatusMessage);
            client.TransferError += (s, e) => raised.Add("error " + e.StatusMessage);
            client.FileUploadStarting += (s, e) => raised.Add($"up {e.Username} {e.FileName} {e.FileSize}");
            client.FileUploadProgress += (s, e) => raised.Add($"up {e.CurrentBytePosition}");
            client.FileUploadComplete += (s, e) => raised.Add("up done");
            client.FileDownloadStarting += (s, e) => raised.Add($"down {e.FileName}");
            client.FileDownloadProgress += (s, e) => raised.Add($"down {e.CurrentBytePosition}");
            client.FileDownloadComplete += (s, e) => raised.Add("down done");
            client.InboundEmailListingStarting += (s, e) => raised.Add("listing");
            client.InboundEmailListingComplete += (s, e) => raised.Add("listed " + e.Emails.Count);
            client.TransferComplete += (s, e) => { raised.Add("complete"); done.Set(); };

            IMailServerControlCallback callback = client;
            callback.TransferStarting();
            callback.TransferStatus("working");
            callback.TransferError("broken");
            callback.FileUploadStarting("alice", "a.zip", 10);
            callback.FileUploadProgress("alice", "a.zip", 10, 5);
            callback.FileUploadComplete("alice", "a.zip", 10);
            callback.FileDownloadStarting("bob", "b.zip", 20);
            callback.FileDownloadProgress("bob", "b.zip", 20, 7);
            callback.FileDownloadComplete("bob", "b.zip", 20);
            callback.InboundEmailListingStarting();
            callback.InboundEmailListingComplete(new List<InboundQueueEmailDTO> { new InboundQueueEmailDTO() });
            callback.TransferComplete();

            // TransferComplete is invoked last and its handler sets done. The 5-second wait allows
            // for events raised on another thread.
            Assert.True(done.Wait(5000));
            Assert.Equal(new[]
            {
                "starting", "status working", "error broken", "up alice a.zip 10", "up 5", "up done",
                "down b.zip", "down 7", "down done", "listing", "listed 1", "complete"
            }, raised);
        }

        [Fact]
        public void AutomaticSignInSavesTheAddressForTheNextStart()
        {
            using (new RunningServer())
            {
                // A first start: no user settings saved yet (Mono keeps them in LOCALDATA/COMPANY/APP_*).
                var localData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                // Deletes every folder whose name starts with SolnoRix.Tests one level below each
                // folder of LocalApplicationData. Reload then makes Settings.Default drop values
                // it read earlier.
                foreach (var folder in Directory.GetDirectories(localData).SelectMany(d => Directory.GetDirectories(d, "SolnoRix.Tests*")))
                {
                    Directory.Delete(folder, true);
                }
                Settings.Default.Reload();
                // The admin application runs on the UI thread. The main form's title ending in
                // localhost shows the address it signed in to without any input.
                UiTestUtil.RunUi(() => Application.Run(new MailServerAdminApplicationContext()));
                var main = UiTestUtil.WaitForForm<MainForm>();
                Assert.EndsWith("localhost", UiTestUtil.OnForm(main, () => main.Text));

                // File > Exit: the settings are saved as the window closes.
                UiTestUtil.OnForm(main, () => main.Close());
                // Reload reads the settings back from disk, so the assert sees only what closing
                // the window saved.
                Settings.Default.Reload();
                Assert.Equal("localhost", Settings.Default.MailServerAddress);
            }
        }

        /// <summary>
        /// Subscribes LoginComplete inside the ShowForm delegate, before the form is handed back,
        /// so an event raised once it is shown is not missed. The format is the control address
        /// with {0} where the typed server address goes.
        /// </summary>
        private static StartupForm OpenStartupForm(string format, Action<StartupForm> loginComplete)
        {
            return UiTestUtil.ShowForm(() =>
            {
                var form = new StartupForm(format);
                form.LoginComplete += (s, e) => loginComplete(form);
                return form;
            });
        }

        [Fact]
        public void StartupFormSignsInToTheControlService()
        {
            StartControlService();
            var completed = new ManualResetEventSlim();
            // Port 18733 in the format matches ControlAddress, so typing localhost reaches the
            // service that StartControlService hosts.
            var form = OpenStartupForm("net.tcp://{0}:18733/MailServerControl", f => completed.Set());
            UiTestUtil.OnForm(form, () =>
            {
                form.ServerAddressTextBox.Text = "localhost";
                form.LoginButton.PerformClick();
            });

            Assert.True(completed.Wait(10000));
            Assert.True(form.LoginOk);
            Assert.Equal("localhost", form.ServerAddress);
            // A call through the form's proxy proves the connection is live. No transfer has been
            // started, so the answer is false.
            Assert.False(form.MailServerWcfClient.MailServerControlProxy.IsTransferInProgress());
        }

        [Fact]
        public void StartupFormShowsAFailedSignInAndLetsTheUserGiveUp()
        {
            var completed = new ManualResetEventSlim();
            // Uses a port from TestUtil.FreePort, on which these tests host no control service, so
            // the sign-in fails.
            var form = OpenStartupForm("net.tcp://{0}:" + TestUtil.FreePort() + "/MailServerControl", f => completed.Set());
            UiTestUtil.OnForm(form, () =>
            {
                form.ServerAddressTextBox.Text = "127.0.0.1";
                form.LoginButton.PerformClick();
            });

            Assert.Contains("Could not sign in to the mail server at '127.0.0.1'", UiTestUtil.OnForm(form, () => form.MessageLabel.Text));
            // A failed sign-in shows its message without raising LoginComplete. Only closing the
            // form raises it, and LoginOk stays false.
            Assert.False(completed.IsSet);
            UiTestUtil.OnForm(form, () => form.Close());
            Assert.True(completed.Wait(5000));
            Assert.False(form.LoginOk);
        }
    }
}
