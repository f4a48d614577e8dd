/*
 * Main window of the mail server admin client. It subscribes to the events of a
 * MailServerControlClient, moves each one onto the UI thread, and shows transfer progress in the
 * status bar and in a timestamped log list. Menu commands call the client's MailServerControlProxy
 * to start or stop transfers, and they open the user account and queue windows, each kept as a
 * single reused instance. A background worker asks the server once, at construction, whether a
 * transfer is already running, so the menus start in the right state. A one-minute timer started
 * on Load pings the proxy. On close, every event subscription and the timer are released, and a
 * faulted connection restarts the whole application.
 */
using System;
using System.ComponentModel;
using System.ServiceModel;
using System.Text;
using System.Windows.Forms;
using SolnoRix.Client.MailServer.Admin.MailServerControl;
using SolnoRix.Client.MailServer.Events;
using SolnoRix.Client.UI;
using NLog;

namespace SolnoRix.Client.MailServer.Admin
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Shared NLog logger. AddNewTransferLogMessageToList mirrors every on-screen log entry
        /// here, and failures that must not raise a dialog are only written here.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Each value is used directly as an ImageIndex into imageList1, whose images are keyed
        /// info, warning and error in that order. Renumbering a member or reordering the image list
        /// would put the wrong icon on a row.
        /// </summary>
        private enum TransferLogIcons
        {
            Information = 0,
            Warning = 1,
            Error = 2
        }

        /// <summary>
        /// Server name or address shown after the application title in the window caption. It is
        /// set once in the constructor.
        /// </summary>
        private readonly string _serverIpAddressDnsName;
        /// <summary>
        /// Lazily created, single-instance child window. It is reset to null by its FormClosed
        /// handler so that the next menu click builds a fresh one.
        /// </summary>
        private UserAccountsForm _userAccountWindow;
        private OutboundQueueForm _outboundEmailQueueWindow;
        private InboundQueueForm _inboundEmailQueueWindow;
        /// <summary>
        /// Source of all transfer events and the proxy used by every menu command. It is set to
        /// null in MainFormFormClosed after all handlers are unhooked.
        /// </summary>
        private MailServerControlClient _mailServerControlClient;
        /// <summary>
        /// Written on the background worker thread by DoWork and read on the UI thread in
        /// RunWorkerCompleted. It stays false if the server query throws.
        /// </summary>
        private bool _isTransferInProgress;

        public MainForm(MailServerControlClient mailServerControlClient, string serverIpAddressDnsName)
        {
            // Stored before the try block, so the caption can still be built on Load even if the
            // rest of construction fails.
            _serverIpAddressDnsName = serverIpAddressDnsName;

            try
            {
                InitializeComponent();

                // Starts the bar empty. The bar's range is 0 to 1000 as set in the designer, and
                // the progress handlers scale byte positions into that range.
                fileTransferToolStripProgressBar.Value = fileTransferToolStripProgressBar.Minimum;
                // A null client makes the first subscription below throw. That exception is shown
                // as a critical error, and the worker and the Load/FormClosed hooks are never set
                // up.
                _mailServerControlClient = mailServerControlClient;
         
                // The same 13 handlers are removed in MainFormFormClosed. Any handler added here
                // must also be removed there, or the client keeps calling into a closed form.
                _mailServerControlClient.TransferComplete += MailServerControlClientTransferComplete;
                _mailServerControlClient.TransferStarting += MailServerControlClientTransferStarting;
                _mailServerControlClient.TransferStatus += MailServerControlClientTransferStatus;
                _mailServerControlClient.TransferError += MailServerControlClientTransferError;
                _mailServerControlClient.FileDownloadComplete += MailServerControlClientFileDownloadComplete;
                _mailServerControlClient.FileDownloadProgress += MailServerControlClientFileDownloadProgress;
                _mailServerControlClient.FileDownloadStarting += MailServerControlClientFileDownloadStarting;
                _mailServerControlClient.FileUploadComplete += MailServerControlClientFileUploadComplete;
                _mailServerControlClient.FileUploadProgress += MailServerControlClientFileUploadProgress;
                _mailServerControlClient.FileUploadStarting += MailServerControlClientFileUploadStarting;
                _mailServerControlClient.InboundEmailListingStarting += MailServerControlClientInboundEmailListingStarting;
                _mailServerControlClient.InboundEmailListingComplete += MailServerControlClientInboundEmailListingComplete;
                _mailServerControlClient.MailServerControlConnectionFaulted += MailServerControlConnectionFaulted;

                // Runs BackgroundWorkerIsTransferInProgressDoWork off the UI thread, so a slow
                // server reply does not block the window from appearing. Its completion sets the
                // initial menu state.
                backgroundWorkerIsTransferInProgress.RunWorkerAsync();

                Load += MainFormLoad;
                FormClosed += MainFormFormClosed;

            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayCriticalException(string.Empty, ex);
            }
        }

        /// <summary>
        /// Called by the client when its connection faults. Rather than reconnecting, the handler
        /// restarts the process, which builds a new client and form from scratch.
        /// </summary>
        private void MailServerControlConnectionFaulted(object sender, EventArgs e)
        {
            Logger.Warn("The connection to the ship mail server was dropped.");
            Logger.Warn("Restarting this application.");
            Application.Restart();
            Application.Exit();
        }

        private void MainFormLoad(object sender, EventArgs e)
        {
            try
            {
                // For example, a title setting of "Admin" and a server of "mailhost" give the
                // caption "Admin - mailhost". The setting replaces the designer's fixed caption.
                Text = string.Format("{0} - {1}", Properties.Settings.Default.ApplicationTitle, _serverIpAddressDnsName);
                // The Tick handler is attached here, not in the constructor, so pings only start
                // once the form is actually loaded.
                keepWcfAliveTimer.Tick += KeepWcfAliveTimerTick;
                // 60000 ms, the same value the designer already sets, gives one KeepAlive call per
                // minute for as long as the form is open.
                keepWcfAliveTimer.Interval = 60000; //60 second wcf ping..
                keepWcfAliveTimer.Enabled = true;
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayCriticalException(string.Empty, ex);
            }
        }

        /// <summary>
        /// Each tick makes a synchronous KeepAlive call on the UI thread, so a slow reply briefly
        /// freezes the window.
        /// </summary>
        private void KeepWcfAliveTimerTick(object sender,EventArgs e)
        {
            try
            {
                _mailServerControlClient.MailServerControlProxy.KeepAlive();
            }
            catch (Exception ex)
            {
                // The timer is torn down before the dialog is shown, so a dead connection produces
                // one error dialog instead of one every minute. Pinging then stays off for the
                // life of this form.
                DisposeOfKeepAliveTimer();
                SolnoRix.Client.UI.ExceptionManager.DisplayCriticalException(string.Empty, ex);
            }
        }

        /// <summary>
        /// Go and the inbound listing are enabled only when no transfer is running, and Stop only
        /// when one is. User Accounts is always enabled, and the outbound queue item is left
        /// untouched.
        /// </summary>
        private void EnableMenuOptions(bool isTransferInProgress)
        {
            try
            {
                goToolStripMenuItem.Enabled = !isTransferInProgress;
                inboundEmailQueueToolStripMenuItem.Enabled = !isTransferInProgress;
                stopToolStripMenuItem.Enabled = isTransferInProgress;
                userAccountsToolStripMenuItem.Enabled = true;
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayCriticalException(string.Empty, ex);
            }
        }

        /// <summary>
        /// Runs after the form has closed, whether by Exit, the window's close box or application
        /// shutdown. The null check makes a repeated call do nothing.
        /// </summary>
        private void MainFormFormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                if (_mailServerControlClient != null)
                {
                    _mailServerControlClient.TransferComplete -= MailServerControlClientTransferComplete;
                    _mailServerControlClient.TransferStarting -= MailServerControlClientTransferStarting;
                    _mailServerControlClient.TransferStatus -= MailServerControlClientTransferStatus;
                    _mailServerControlClient.TransferError -= MailServerControlClientTransferError;
                    _mailServerControlClient.FileDownloadComplete -= MailServerControlClientFileDownloadComplete;
                    _mailServerControlClient.FileDownloadProgress -= MailServerControlClientFileDownloadProgress;
                    _mailServerControlClient.FileDownloadStarting -= MailServerControlClientFileDownloadStarting;
                    _mailServerControlClient.FileUploadComplete -= MailServerControlClientFileUploadComplete;
                    _mailServerControlClient.FileUploadProgress -= MailServerControlClientFileUploadProgress;
                    _mailServerControlClient.FileUploadStarting -= MailServerControlClientFileUploadStarting;
                    _mailServerControlClient.InboundEmailListingStarting -= MailServerControlClientInboundEmailListingStarting;
                    _mailServerControlClient.InboundEmailListingComplete -= MailServerControlClientInboundEmailListingComplete;
                    _mailServerControlClient.MailServerControlConnectionFaulted -= MailServerControlConnectionFaulted;
                    // After this, any menu handler that still ran would hit a null client and land
                    // in its own catch block.
                    _mailServerControlClient = null;
                }

                // Also reached after KeepWcfAliveTimerTick has already disposed the timer;
                // DisposeOfKeepAliveTimer's null check covers that case.
                DisposeOfKeepAliveTimer();
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayException(string.Empty, ex);
            }
        }

        /// <summary>
        /// Shared by the keep-alive failure path and form close, so it must tolerate being called
        /// twice; the null field makes the second call a no-op. Errors are only logged, because its
        /// callers are already handling an error or shutting down.
        /// </summary>
        private void DisposeOfKeepAliveTimer()
        {
            try
            {
                if (keepWcfAliveTimer != null)
                {
                    // The timer is disabled and its Tick unhooked before Dispose, so no tick can
                    // arrive on a half-disposed timer.
                    keepWcfAliveTimer.Enabled = false;
                    keepWcfAliveTimer.Tick -= KeepWcfAliveTimerTick;
                    keepWcfAliveTimer.Dispose();
                    keepWcfAliveTimer = null;
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// All the client event handlers below use the same pattern. If raised off the UI thread,
        /// the handler re-invokes itself synchronously through Invoke, blocking the raising thread
        /// until the controls have been updated; on the UI thread it touches the controls directly.
        /// </summary>
        private void MailServerControlClientFileUploadStarting(object source, FileTransferStatusEventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    var handler = new FileTransferStatusEventHandler(MailServerControlClientFileUploadStarting);
                    Invoke(handler, new object[] { source, e });
                }
                else
                {
                    // For example, a 1,536,000-byte file for user "bob" shows "Uploading 1,536.0
                    // KB file for user: bob" under an en-US culture.
                    fileNameToolStripStatusLabel.Text = string.Format("Uploading {0} KB file for user: {1}",SizeInKiloBytes(e.FileSize),e.Username);
                    fileTransferToolStripProgressBar.Value = fileTransferToolStripProgressBar.Minimum;
                }
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayException(string.Empty, ex);
            }
        }

        private void MailServerControlClientFileUploadProgress(object source, FileTransferStatusEventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    var handler = new FileTransferStatusEventHandler(MailServerControlClientFileUploadProgress);
                    Invoke(handler, new object[] { source, e });
                }
                else
                {
                    // The guard keeps the scaled value below Maximum, and it skips the division
                    // entirely when FileSize is zero and the position is not negative.
                    if (e.CurrentBytePosition < e.FileSize)
                    {
                        // The position is multiplied before the division so that integer results
                        // keep precision. For example, 250,000 of 1,000,000 bytes gives 1000 ×
                        // 250,000 / 1,000,000 = 250, a quarter of the bar.
                        fileTransferToolStripProgressBar.Value = (int)((fileTransferToolStripProgressBar.Maximum * e.CurrentBytePosition) / e.FileSize);
                    }
                    else
                    {
                        // Once the position reaches or passes the file size, the upload bar drops
                        // back to empty rather than showing full.
                        fileTransferToolStripProgressBar.Value = fileTransferToolStripProgressBar.Minimum;
                    }
                }
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayException(string.Empty, ex);
            }
        }

        private void MailServerControlClientFileUploadComplete(object source, FileTransferStatusEventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    var handler = new FileTransferStatusEventHandler(MailServerControlClientFileUploadComplete);
                    Invoke(handler, new object[] { source, e });
                }
                else
                {
                    fileNameToolStripStatusLabel.Text=string.Format("Uploaded {0} KB file for user: {1}", SizeInKiloBytes(e.FileSize), e.Username);
                    fileTransferToolStripProgressBar.Value = fileTransferToolStripProgressBar.Minimum;
                }
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayException(string.Empty, ex);
            }
        }

        private void MailServerControlClientFileDownloadStarting(object source, FileTransferStatusEventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    var handler = new FileTransferStatusEventHandler(MailServerControlClientFileDownloadStarting);
                    Invoke(handler, new object[] { source, e });
                }
                else
                {
                    fileNameToolStripStatusLabel.Text = string.Format("Downloading {0} KB file for user: {1}",SizeInKiloBytes(e.FileSize),e.Username);
                    fileTransferToolStripProgressBar.Value = fileTransferToolStripProgressBar.Minimum;
                }
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayException(string.Empty, ex);
            }
        }

        private void MailServerControlClientFileDownloadProgress(object source, FileTransferStatusEventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    var handler = new FileTransferStatusEventHandler(MailServerControlClientFileDownloadProgress);
                    Invoke(handler, new object[] { source, e });
                }
                else
                {
                    // Unlike the upload handler, this one has no else branch. The bar simply keeps
                    // its last value until FileDownloadComplete resets it.
                    if (e.CurrentBytePosition < e.FileSize)
                    {
                        fileTransferToolStripProgressBar.Value = (int)((fileTransferToolStripProgressBar.Maximum * e.CurrentBytePosition) / e.FileSize);
                    }
                }
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayException(string.Empty, ex);
            }
        }

        private void MailServerControlClientFileDownloadComplete(object source, FileTransferStatusEventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    var handler = new FileTransferStatusEventHandler(MailServerControlClientFileDownloadComplete);
                    Invoke(handler, new object[] { source, e });
                }
                else
                {
                    fileNameToolStripStatusLabel.Text = string.Format("Downloaded {0} KB file for user: {1}", SizeInKiloBytes(e.FileSize), e.Username);
                    fileTransferToolStripProgressBar.Value = fileTransferToolStripProgressBar.Minimum;
                }
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayException(string.Empty, ex);
            }
        }

        /// <summary>
        /// Divides by 1000, not 1024, and formats with one decimal place and group separators in
        /// the current culture. For example, 512 bytes gives "0.5" and 1,536,000 bytes gives
        /// "1,536.0".
        /// </summary>
        private string SizeInKiloBytes(long sizeInBytes)
        {
            return string.Format("{0:N1}",(sizeInBytes/1000.0));
        }

        private void MailServerControlClientTransferError(object source, TransferStatusEventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    var handler = new TransferStatusEventHandler(MailServerControlClientTransferError);
                    Invoke(handler, new object[] {source, e});
                }
                else
                {
                    AddNewTransferLogMessageToList(e.StatusMessage, TransferLogIcons.Error);
                    // The status label stays at "Transfer Error" until the next TransferStarting
                    // or TransferComplete event overwrites it.
                    statusToolStripStatusLabel.Text = "Transfer Error";
                }
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayException(string.Empty, ex);
            }
        }

        private void MailServerControlClientTransferStatus(object source, TransferStatusEventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    var handler = new TransferStatusEventHandler(MailServerControlClientTransferStatus);
                    Invoke(handler, new object[] { source, e });
                }
                else
                {
                    AddNewTransferLogMessageToList(e.StatusMessage, TransferLogIcons.Information);
                }
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayException(string.Empty, ex);
            }
        }

        /// <summary>
        /// Must be called on the UI thread; every caller marshals first. Failures are only logged,
        /// so a problem with the list never raises a dialog from inside an event handler.
        /// </summary>
        private void AddNewTransferLogMessageToList(string message, TransferLogIcons messageType)
        {
            try
            {
                switch (messageType)
                {
                    case TransferLogIcons.Information:
                        Logger.Info(message);
                        break;
                    case TransferLogIcons.Warning:
                        Logger.Warn(message);
                        break;
                    case TransferLogIcons.Error:
                        Logger.Error(message);
                        break;
                    // Covers integer values outside the three named members, which are logged at
                    // Info level.
                    default:
                        Logger.Info(message);
                        break;
                }

                var logTime = DateTime.Now;
                var transferLogListItem = new ListViewItem();
                // The first sub-item holds the icon column. Its text is blank, so only the
                // ImageIndex icon shows there.
                transferLogListItem.SubItems[0].Text = string.Empty;
                transferLogListItem.SubItems.Add(logTime.ToLongTimeString());
                // The full DateTime is kept in the Tag, while the column shows only the long time
                // string. CopyTransferLogToClipboard reads the Tag, so the copied log includes the
                // date.
                transferLogListItem.SubItems[1].Tag = logTime;
                transferLogListItem.SubItems.Add(message);
                transferLogListItem.ImageIndex = (int)messageType;
                transferLogListView.Items.Add(transferLogListItem);
                // Scrolls so that the newest entry is always in view.
                transferLogListView.EnsureVisible(transferLogListItem.Index);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void MailServerControlClientTransferStarting(object sender, EventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    var handler = new EventHandler(MailServerControlClientTransferStarting);
                    Invoke(handler, new object[] { sender, e });
                }
                else
                {
                    // Each new transfer starts with an empty log list. Entries from earlier
                    // transfers remain only in the NLog output.
                    transferLogListView.Items.Clear();
                    fileTransferToolStripProgressBar.Value = fileTransferToolStripProgressBar.Minimum;
                    fileNameToolStripStatusLabel.Text = string.Empty;
                    statusToolStripStatusLabel.Text = "Transfer in progress...";
                    // Menu state follows the server's own events, not the Go or Stop clicks, so
                    // the state stays right even when a transfer is started from elsewhere.
                    EnableMenuOptions(true);
                }
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayException(string.Empty, ex);
            }
        }

        private void MailServerControlClientTransferComplete(object sender, EventArgs e)
        {
            try
            {
                if (InvokeRequired)
                {
                    var handler = new EventHandler(MailServerControlClientTransferComplete);
                    Invoke(handler, new object[] { sender, e });
                }
                else
                {
                    statusToolStripStatusLabel.Text = "Transfer Complete";
                    fileNameToolStripStatusLabel.Text = string.Empty;
                    // The progress bar is not reset here. The per-file complete handlers already
                    // return it to empty.
                    EnableMenuOptions(false);
                }
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayException(string.Empty, ex);
            }
        }

        private void MailServerControlClientInboundEmailListingStarting(object sender, EventArgs e)
        {
            try
            {
                // Marshalling is left to DisplayInboundEmailListingMessage, which switches threads
                // itself.
                DisplayInboundEmailListingMessage("Requesting list of inbound emails...");
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayCriticalException(string.Empty, ex);
            }
        }

        private void MailServerControlClientInboundEmailListingComplete(object sender, InboundEmailListingCompleteEventArgs e)
        {
            try
            {
                // The listing carried by e is not read here; this form only logs that the listing
                // finished.
                DisplayInboundEmailListingMessage("Inbound email listing complete.");
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayCriticalException(string.Empty, ex);
            }
        }

        /// <summary>
        /// Adds the message to the log list with the information icon and also puts it in the
        /// status label. When called off the UI thread, it re-invokes itself through an
        /// Action&lt;string&gt;.
        /// </summary>
        private void DisplayInboundEmailListingMessage(string message)
        {
            try
            {
                if (InvokeRequired)
                {
                    Action<string> handler = DisplayInboundEmailListingMessage;
                    Invoke(handler, new object[] { message });
                }
                else
                {
                    AddNewTransferLogMessageToList(message, TransferLogIcons.Information);
                    statusToolStripStatusLabel.Text = message;
                }
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayCriticalException(string.Empty, ex);
            }
        }

        private void GoToolStripMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                // This is a synchronous call on the UI thread. The menus change only when the
                // client later raises TransferStarting.
                _mailServerControlClient.MailServerControlProxy.StartTransfer();
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayException(string.Empty, ex);
            }
        }

        private void StopToolStripMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                // As with Go, Stop only sends the request; EnableMenuOptions runs when
                // TransferComplete arrives.
                _mailServerControlClient.MailServerControlProxy.StopTransfer();
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayException(string.Empty, ex);
            }
        }

        private void ExitToolStripMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                // Closing raises FormClosed, which unhooks the client events and disposes the
                // keep-alive timer.
                Close();
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayException(string.Empty, ex);
            }
        }

        private void CloseToolStripMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                // The Close menu item only minimizes the window; the form keeps running and keeps
                // receiving transfer events.
                WindowState = FormWindowState.Minimized;
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayException(string.Empty, ex);
            }
        }

        /// <summary>
        /// A later click while the window is open shows that same instance again and brings it
        /// forward, instead of opening a second copy.
        /// </summary>
        private void UserAccountsToolStripMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                if (_userAccountWindow == null)
                {
                    _userAccountWindow = new UserAccountsForm(_mailServerControlClient);
                    _userAccountWindow.FormClosed += UserAccountWindowFormClosed;
                }
                _userAccountWindow.Show();
                _userAccountWindow.BringToFront();
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayException(string.Empty, ex);
            }
        }

        private void UserAccountWindowFormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                // The handler is removed before the reference is dropped, so the closed form no
                // longer holds a delegate to this one.
                _userAccountWindow.FormClosed -= UserAccountWindowFormClosed;
                _userAccountWindow = null;
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayException(string.Empty, ex);
            }
        }

        /// <summary>
        /// For each log row, writes the DateTime kept in sub-item 1's Tag, in default string form,
        /// followed by the message text, one line per row under a fixed header. An empty log copies
        /// just the header.
        /// </summary>
        private void CopyTransferLogToClipboardToolStripMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                var sb = new StringBuilder();
                sb.AppendLine("SolnoRix Email Server Transfer Log");

                foreach (ListViewItem li in transferLogListView.Items)
                {
                    sb.AppendFormat("{0} {1}", li.SubItems[1].Tag, li.SubItems[2].Text);
                    sb.AppendLine();
                }

                // Replaces whatever text was on the clipboard with the whole log as plain text.
                Clipboard.SetText(sb.ToString(), TextDataFormat.Text);
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayException(string.Empty, ex);
            }
        }

        private void ViewOutboundEmailQueueToolStripMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                if (_outboundEmailQueueWindow == null)
                {
                    _outboundEmailQueueWindow = new OutboundQueueForm(_mailServerControlClient);
                    _outboundEmailQueueWindow.FormClosed += OutboundEmailQueueWindowFormClosed;

                }
                _outboundEmailQueueWindow.Show();
                _outboundEmailQueueWindow.BringToFront();
                // Called on every click, so a window that was already open also shows the current
                // outbound queue.
                _outboundEmailQueueWindow.RefreshOutboundEmailList();
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayException(string.Empty, ex);
            }
        }

        private void OutboundEmailQueueWindowFormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                _outboundEmailQueueWindow.FormClosed -= OutboundEmailQueueWindowFormClosed;
                _outboundEmailQueueWindow = null;
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayException(string.Empty, ex);
            }
        }

        private void InboundEmailQueueToolStripMenuItemClick(object sender, EventArgs e)
        {
            try
            {
                if (_inboundEmailQueueWindow == null)
                {
                    _inboundEmailQueueWindow = new InboundQueueForm(_mailServerControlClient);
                    _inboundEmailQueueWindow.FormClosed += InboundEmailQueueWindowFormClosed;
                }
                _inboundEmailQueueWindow.Show();
                _inboundEmailQueueWindow.BringToFront();
                // Asks the reused or new inbound window to reload its list each time the menu item
                // is used.
                _inboundEmailQueueWindow.RefreshEmailList();
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayException(string.Empty, ex);
            }
        }

        private void InboundEmailQueueWindowFormClosed(object sender, FormClosedEventArgs e)
        {
            try
            {
                _inboundEmailQueueWindow.FormClosed -= InboundEmailQueueWindowFormClosed;
                _inboundEmailQueueWindow = null;
            }
            catch (Exception ex)
            {
                SolnoRix.Client.UI.ExceptionManager.DisplayException(string.Empty, ex);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread and must not touch controls. If the proxy call throws,
        /// BackgroundWorker passes the exception to RunWorkerCompleted, and the field keeps its
        /// default of false.
        /// </summary>
        private void BackgroundWorkerIsTransferInProgressDoWork(object sender, DoWorkEventArgs e)
        {
            _isTransferInProgress = _mailServerControlClient.MailServerControlProxy.IsTransferInProgress();
        }

        /// <summary>
        /// Runs after DoWork and sets the initial menu state from the stored flag. e.Error is not
        /// checked, so a failed query leaves the menus in the idle state.
        /// </summary>
        private void BackgroundWorkerIsTransferInProgressRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            EnableMenuOptions(_isTransferInProgress);
        }
    }
}
