/*
 * Opens a duplex channel to the mail server's control service and exposes it as
 * MailServerControlProxy for calls. The same object receives the service's callbacks. Each
 * callback only queues its matching event and returns at once. The queue is one chain of tasks
 * guarded by a lock, so events run one at a time in arrival order, even when WCF delivers several
 * callbacks at once. Channel Faulted and Closed are not queued: both raise
 * MailServerControlConnectionFaulted directly, on whatever thread WCF raises them.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Threading.Tasks;
using SolnoRix.Client.MailServer.Events;
using SolnoRix.Client.MailServer.MailServerControl;
using SolnoRix.EmailTransfer.Interface.DTO;
using SolnoRix.Wcf;

namespace SolnoRix.Client.MailServer.Admin.MailServerControl
{
    /// <summary>
    /// The duplex client of the mail server's control service: calls go through
    /// MailServerControlProxy, and the service's callbacks are raised as events, in order, on a
    /// worker thread, so that a handler waiting for the UI thread never holds up the replies
    /// that the UI thread is waiting for.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Multiple)]
    public class MailServerControlClient : IMailServerControlCallback
    {
        /// <summary>
        /// Kept for the lifetime of this client alongside the channel it created.
        /// </summary>
        private readonly NetTcpClient<IMailServerControl> _client;
        /// <summary>
        /// ConcurrencyMode.Multiple lets callbacks arrive on several threads at once; this lock
        /// makes each of them append to _lastEvent in turn.
        /// </summary>
        private readonly object _eventLock = new object();
        /// <summary>
        /// Starts out completed, so the first queued event runs as soon as a worker picks it up.
        /// </summary>
        private Task _lastEvent = Task.CompletedTask;

        public event EventHandler TransferStarting;
        public event EventHandler TransferComplete;
        public event TransferStatusEventHandler TransferStatus;
        public event TransferStatusEventHandler TransferError;
        public event FileTransferStatusEventHandler FileUploadStarting;
        public event FileTransferStatusEventHandler FileUploadProgress;
        public event FileTransferStatusEventHandler FileUploadComplete;
        public event FileTransferStatusEventHandler FileDownloadStarting;
        public event FileTransferStatusEventHandler FileDownloadProgress;
        public event FileTransferStatusEventHandler FileDownloadComplete;
        public event EventHandler InboundEmailListingStarting;
        public event InboundEmailListingCompleteEventHandler InboundEmailListingComplete;

        /// <summary>
        /// Raised when the channel to the service faults or closes.
        /// </summary>
        public event EventHandler MailServerControlConnectionFaulted;

        public MailServerControlClient(string wcfAddress)
        {
            _client = new NetTcpClient<IMailServerControl>(wcfAddress);
            // This instance is handed over as the callback object, so the explicit interface
            // methods below receive the service's calls.
            MailServerControlProxy = _client.CreateDuplexChannel(this);
            var channel = (ICommunicationObject)MailServerControlProxy;
            // Faulted and Closed share one handler, so a normal close of the channel also raises
            // MailServerControlConnectionFaulted.
            channel.Faulted += ChannelFaultedOrClosed;
            channel.Closed += ChannelFaultedOrClosed;
        }

        public IMailServerControl MailServerControlProxy { get; private set; }

        /// <summary>
        /// Each event runs as a continuation of the one queued before it. ContinueWith without
        /// options runs whether the previous task succeeded or threw, so a throwing handler does
        /// not stop the events after it. Its exception stays in its own task.
        /// </summary>
        private void Raise(Action raiseEvent)
        {
            lock (_eventLock)
            {
                // The handler delegates are read when the event runs, not when it is queued, so a
                // handler added in between still receives it.
                _lastEvent = _lastEvent.ContinueWith(previous => raiseEvent());
            }
        }

        private void ChannelFaultedOrClosed(object sender, EventArgs e)
        {
            MailServerControlConnectionFaulted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Explicit implementations let each callback share its name with the public event it
        /// raises.
        /// </summary>
        void IMailServerControlCallback.TransferStarting() =>
            Raise(() => TransferStarting?.Invoke(this, EventArgs.Empty));

        void IMailServerControlCallback.TransferComplete() =>
            Raise(() => TransferComplete?.Invoke(this, EventArgs.Empty));

        void IMailServerControlCallback.TransferStatus(string statusMessage) =>
            Raise(() => TransferStatus?.Invoke(this, new TransferStatusEventArgs(statusMessage)));

        void IMailServerControlCallback.TransferError(string exceptionMessage) =>
            Raise(() => TransferError?.Invoke(this, new TransferStatusEventArgs(exceptionMessage)));

        /// <summary>
        /// Starting and Complete callbacks carry no byte position, so 0 is passed in its place.
        /// </summary>
        void IMailServerControlCallback.FileUploadStarting(string username, string fileName, long fileSize) =>
            Raise(() => FileUploadStarting?.Invoke(this, new FileTransferStatusEventArgs(username, fileName, fileSize, 0)));

        void IMailServerControlCallback.FileUploadProgress(string username, string fileName, long fileSize, long currentBytePosition) =>
            Raise(() => FileUploadProgress?.Invoke(this, new FileTransferStatusEventArgs(username, fileName, fileSize, currentBytePosition)));

        void IMailServerControlCallback.FileUploadComplete(string username, string fileName, long fileSize) =>
            Raise(() => FileUploadComplete?.Invoke(this, new FileTransferStatusEventArgs(username, fileName, fileSize, 0)));

        void IMailServerControlCallback.FileDownloadStarting(string username, string fileName, long fileSize) =>
            Raise(() => FileDownloadStarting?.Invoke(this, new FileTransferStatusEventArgs(username, fileName, fileSize, 0)));

        void IMailServerControlCallback.FileDownloadProgress(string username, string fileName, long fileSize, long currentBytePosition) =>
            Raise(() => FileDownloadProgress?.Invoke(this, new FileTransferStatusEventArgs(username, fileName, fileSize, currentBytePosition)));

        void IMailServerControlCallback.FileDownloadComplete(string username, string fileName, long fileSize) =>
            Raise(() => FileDownloadComplete?.Invoke(this, new FileTransferStatusEventArgs(username, fileName, fileSize, 0)));

        void IMailServerControlCallback.InboundEmailListingStarting() =>
            Raise(() => InboundEmailListingStarting?.Invoke(this, EventArgs.Empty));

        /// <summary>
        /// The list the service sent is handed to the event unchanged when the event runs.
        /// </summary>
        void IMailServerControlCallback.InboundEmailListingComplete(IList<InboundQueueEmailDTO> emails) =>
            Raise(() => InboundEmailListingComplete?.Invoke(this, new InboundEmailListingCompleteEventArgs(emails)));
    }
}
