/*
 * Runs one mail exchange with a remote email transfer service over a satellite data link.
 * StartTransfer marks the shared transfer state as running, gets a terminal controller and
 * initialises it, and from then on the terminal's ConnectionStatus events drive the work:
 * Connected runs DataLinkConnected, which signs in over a WCF NetTcp channel and runs the session
 * steps, then closes the channel and takes the link down. Later status events close and dispose
 * the controller, and closing the timeout watcher raises TransferComplete. _transferState and the
 * incoming-choice dictionary are shared between callers' threads and the event thread, and their
 * writes are taken under _syncLock. After each server call the ConnectionMonitor is told that
 * useful work was done, and when it times out the link is disconnected; a timed-out upload chunk
 * can bring reconnect retries to the same address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.ServiceModel;
using SolnoRix.Client.AutoFileTransfer;
using SolnoRix.Client.MailServer.Configuration;
using SolnoRix.Client.MailServer.Data;
using SolnoRix.Client.MailServer.EmailStorage;
using SolnoRix.Client.MailServer.Events;
using SolnoRix.Client.Satellite;
using SolnoRix.Client.Satellite.Events;
using SolnoRix.Client.Satellite.Monitor;
using SolnoRix.Email;
using SolnoRix.EmailTransfer.Interface.DTO;
using SolnoRix.Utility;
using SolnoRix.Wcf;
using SolnoRix.EmailTransfer.Interface;
using SolnoRix.Zip;
using NLog;

namespace SolnoRix.Client.MailServer.Transfer
{
    /// <summary>
    /// One instance runs at most one transfer at a time; TransferInProgress in _transferState stays
    /// set from StartTransfer until OnTransferComplete clears it.
    /// </summary>
    public sealed class EmailTransferClient : IEmailTransferClient
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Guards writes to _transferState, the incoming-choice dictionary and the outbound zip
        /// preparation. The early reads of TransferInProgress and CancelTransfer outside the lock
        /// are only quick checks, and StartTransfer repeats its check under the lock.
        /// </summary>
        private readonly object _syncLock = new object();
        private readonly MailServerSettings _mailServerSettings;
        /// <summary>
        /// Sent with every Authenticate call, on both the first connection and each retry.
        /// </summary>
        private readonly ClientVersionDetail _clientVersion = new ClientVersionDetail();
        private readonly InstallationId _installationId;
        private readonly TerminalControllerFactory _satelliteTerminalControllerFactory;
        /// <summary>
        /// Set for each transfer by InitialiseDataLinkController and set back to null by
        /// DisposeDataLinkController. When it is null, DisconnectDataLink goes straight to closing
        /// the watcher, which ends the transfer.
        /// </summary>
        private ITerminalController _satelliteTerminalController;
        /// <summary>
        /// Resolved once at construction and used for every MailStore in the upload, notice and
        /// inbox paths; SaveUsersToLocalDatabase resolves its own copy.
        /// </summary>
        private readonly DirectoryInfo _mailstoreRootFolder = new MailServerDataFolder().MailStoreDirectory;
        private readonly IUserDatabase _userDatabase;
        /// <summary>
        /// Holds the transfer type, the cancel and in-progress flags, the retry count and the
        /// chunk-timeout flag. StartTransfer, StopTransfer and the event-driven session all read
        /// and write it.
        /// </summary>
        private readonly EmailTransferState _transferState = new EmailTransferState();
        /// <summary>
        /// Size in bytes of the buffer read from each outbound zip for one StoreEmailData call.
        /// With a value of 0 the read returns 0 at once, so no data is sent and the zip stays
        /// queued.
        /// </summary>
        private readonly int _emailUploadFileDataChunkSize;
        /// <summary>
        /// Upper bound on reconnects within one transfer; IsTransferRetryRequired compares
        /// RetryCount against it.
        /// </summary>
        private readonly int _autoRestartMaxRetries;
        private readonly bool _isAutoRestartEnabled;
        /// <summary>
        /// The factory and its channel are replaced on every connection attempt and set to null by
        /// CloseWcfConnection, so each attempt starts from fresh objects.
        /// </summary>
        private NetTcpClient<IEmailTransferService> _wcfClientFactory;
        private IEmailTransferService _wcfClient;
        /// <summary>
        /// Created by ConnectDataLink for each transfer and set to null when closed. Each
        /// successful server call in this class is followed by UsefulWorkDone on it.
        /// </summary>
        private ConnectionMonitor _transferTimeoutWatcher;
        /// <summary>
        /// Handed to EmailNoticeHelper with each insufficient-credit result. Nothing in this class
        /// clears it, so it carries over from one transfer to the next.
        /// </summary>
        private readonly List<string> _insufficientCreditUsers = new List<string>();
        /// <summary>
        /// Keyed by incoming file name. A later choice for the same file replaces the earlier one,
        /// and SendUserChoicesForIncomingEmail sends the choices at the start of the next session.
        /// </summary>
        private readonly Dictionary<string, IncomingEmailUserChoice> _incomingEmailUserChoices = new Dictionary<string, IncomingEmailUserChoice>();

        /// <summary>
        /// Every event is raised through an On... helper that catches and logs handler exceptions,
        /// so a throwing subscriber cannot stop the session. Most events fire on the thread that
        /// raised the terminal's Connected status, because the whole session runs there.
        /// </summary>
        public event EventHandler TransferStarting;
        public event EventHandler TransferComplete;
        public event TransferStatusEventHandler TransferStatus;
        public event TransferStatusEventHandler TransferError;

        /// <summary>
        /// Upload and download events carry the user address, zip file name and size. Progress
        /// events also pass the byte offset reached, and Starting and Complete pass 0.
        /// </summary>
        public event FileTransferStatusEventHandler FileUploadStarting;
        public event FileTransferStatusEventHandler FileUploadProgress;
        public event FileTransferStatusEventHandler FileUploadComplete;

        public event FileTransferStatusEventHandler FileDownloadStarting;
        public event FileTransferStatusEventHandler FileDownloadProgress;
        public event FileTransferStatusEventHandler FileDownloadComplete;

        /// <summary>
        /// Raised with the unzipped email before it is stored into the user's mailbox and deleted,
        /// so a handler must read the file during the call.
        /// </summary>
        public event EmailFileReceivedEventHandler EmailFileReceived;

        public event EventHandler InboundEmailListingStarting;
        public event InboundEmailListingCompleteEventHandler InboundEmailListingComplete;

        /// <summary>
        /// Settings and configuration are read once here. No handler can be subscribed yet, so a
        /// failure only reaches the log, and fields left unset keep their defaults. A null
        /// _installationId, for example, makes every StartTransfer return without doing anything.
        /// </summary>
        public EmailTransferClient(MailServerSettings mailServerSettings, TerminalControllerFactory terminalControllerFactory)
        {
            try
            {
                _mailServerSettings = mailServerSettings;
                _satelliteTerminalControllerFactory = terminalControllerFactory;

                _installationId = _mailServerSettings.InstallationIdentifier;

                // The user database comes from ServerController. Synchronisation writes to it, and
                // both upload preparation and the cleanup of old sent items list its accounts.
                _userDatabase = ServerController.GetUserDatabase();

                _emailUploadFileDataChunkSize = TransferConfiguration.EmailUploadDataChunkSize;
                Logger.Trace($"Email Upload File Data Chunk Size: {_emailUploadFileDataChunkSize} ");

                _autoRestartMaxRetries = TransferConfiguration.AutoRestartMaxRetries;
                _isAutoRestartEnabled = TransferConfiguration.EnableAutoRestart;
                Logger.Trace($"Auto-restart enabled?: {_isAutoRestartEnabled} Max restarts: {_autoRestartMaxRetries}");
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
            }
        }

        /// <summary>
        /// Returns quietly when there is no installation id, the id is an empty Guid, or a transfer
        /// is already running. Once it starts, the session continues through terminal status
        /// events, and TransferStarting and TransferComplete report its start and end.
        /// </summary>
        public void StartTransfer(TransferType transferType)
        {
            try
            {
                if (_installationId == null) return;
                Guid installationGuid = _installationId.Guid;
                if (installationGuid.Equals(Guid.Empty)) return;

                // A quick check without the lock; the check is repeated below under the lock, so
                // two callers cannot both start a transfer.
                if (_transferState.TransferInProgress) return;

                lock (_syncLock)
                {
                    if (_transferState.TransferInProgress) return;

                    _transferState.TransferType = transferType;
                    // Clears a cancel left over from an earlier StopTransfer, which would
                    // otherwise make every step return at once.
                    _transferState.CancelTransfer = false;
                    _transferState.TransferInProgress = true;

                    // The retry count and the chunk timeout flag are reset for each transfer, so the
                    // retry limit applies per transfer and an earlier timeout brings no retry here.
                    _transferState.RetryCount = 0;
                    _transferState.UploadEmailDataTimedOut = false;
                }

                // The order matters: the controller must exist before ConnectDataLink reads its
                // name and calls Initialise. If getting the controller fails, the field is null,
                // ConnectDataLink throws on it, and its catch then ends the transfer through
                // DisconnectDataLink.
                OnTransferStarting();
                InitialiseDataLinkController();
                ConnectDataLink();
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
            }
        }

        /// <summary>
        /// True only when the transfer was not cancelled, auto-restart is enabled, RetryCount is
        /// below the maximum and the last session's chunk upload timed out. With a maximum of 2,
        /// two timed-out sessions in a row raise RetryCount to 1 and then 2, and the third check
        /// returns false. With a maximum of 0 it never retries.
        /// </summary>
        private bool IsTransferRetryRequired()
        {
            if (_transferState.CancelTransfer) return false;
            if (!_isAutoRestartEnabled) return false;
            if (_transferState.RetryCount >= _autoRestartMaxRetries) return false;

            if (_transferState.UploadEmailDataTimedOut) return true;

            return false;
        }

        /// <summary>
        /// Only sets CancelTransfer and does not take the link down. Each session step checks the
        /// flag at its start, and upload and download also check it between emails, so the session
        /// winds down at the next check and then follows the normal teardown. Does nothing when no
        /// transfer is running.
        /// </summary>
        public void StopTransfer()
        {
            try
            {
                if (!_transferState.TransferInProgress) return;

                lock (_syncLock)
                {
                    _transferState.CancelTransfer = true;
                }

                LogTransferStatus("Stopping the transfer...");
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
            }
        }


        public bool IsTransferInProgress => _transferState.TransferInProgress;

        /// <summary>
        /// Reports progress text both to the log at Info level and to TransferStatus subscribers.
        /// </summary>
        private void LogTransferStatus(string status)
        {
            Logger.Info(status);
            OnTransferStatus(status);
        }

        /// <summary>
        /// Reports a failure both to the log at Error level and to TransferError subscribers, which
        /// receive only the exception's Source and Message.
        /// </summary>
        private void LogTransferStatus(Exception ex)
        {
            Logger.Error(ex);
            OnTransferError(ex);
        }


        private void OnTransferStarting()
        {
            try
            {
                LogTransferStatus("Starting email transfer");
                TransferStarting?.Invoke(this, new EventArgs());
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Clears TransferInProgress before raising TransferComplete, so a handler can start the
        /// next transfer at once. CloseTransferTimeoutWatcher is its only caller.
        /// </summary>
        private void OnTransferComplete()
        {
            try
            {
                lock (_syncLock)
                {
                    _transferState.TransferInProgress = false;
                }
                LogTransferStatus("The transfer is complete");
                TransferComplete?.Invoke(this, new EventArgs());
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void OnTransferStatus(string status)
        {
            try
            {
                TransferStatus?.Invoke(this, new TransferStatusEventArgs(status));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void OnTransferError(Exception ex)
        {
            try
            {
                TransferError?.Invoke(this, new TransferStatusEventArgs($"Exception: {ex.Source} {ex.Message}"));
            }
            catch (Exception innerEx)
            {
                Logger.Error(innerEx);
            }
        }

        private void OnFileUploadStarting(EmailFileDTO email)
        {
            try
            {
                FileUploadStarting?.Invoke(this, new FileTransferStatusEventArgs(email.UserEmailAddress, email.FileName, email.FileSize, 0));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void OnFileUploadProgress(EmailFileDTO email, long currentBytePosition)
        {
            try
            {
                FileUploadProgress?.Invoke(this, new FileTransferStatusEventArgs(email.UserEmailAddress, email.FileName, email.FileSize, currentBytePosition));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void OnFileUploadComplete(EmailFileDTO email)
        {
            try
            {
                FileUploadComplete?.Invoke(this, new FileTransferStatusEventArgs(email.UserEmailAddress, email.FileName, email.FileSize, 0));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void OnFileDownloadStarting(EmailFileDTO email)
        {
            try
            {
                FileDownloadStarting?.Invoke(this, new FileTransferStatusEventArgs(email.UserEmailAddress, email.FileName, email.FileSize, 0));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void OnFileDownloadProgress(EmailFileDTO email, long currentBytePosition)
        {
            try
            {
                FileDownloadProgress?.Invoke(this, new FileTransferStatusEventArgs(email.UserEmailAddress, email.FileName, email.FileSize, currentBytePosition));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void OnFileDownloadComplete(EmailFileDTO email)
        {
            try
            {
                FileDownloadComplete?.Invoke(this, new FileTransferStatusEventArgs(email.UserEmailAddress, email.FileName, email.FileSize, 0));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void OnEmailFileReceived(FileInfo emailFile)
        {
            try
            {
                EmailFileReceived?.Invoke(this, new EmailFileReceivedEventArgs(emailFile));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void OnInboundEmailListingStarting()
        {
            try
            {
                InboundEmailListingStarting?.Invoke(this, new EventArgs());
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        private void OnInboundEmailListingComplete(IList<InboundQueueEmailDTO> emails)
        {
            try
            {
                InboundEmailListingComplete?.Invoke(this, new InboundEmailListingCompleteEventArgs(emails));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }



        /// <summary>
        /// Runs when the terminal reports Connected. Server addresses are tried in order: the first
        /// one that authenticates is saved as last known good, and the loop also stops at the first
        /// failure that is not a network-address problem. For example, with addresses A, B and C, a
        /// timeout on A moves on to B; if B rejects the sign-in, networkAddressProblem stays false
        /// and C is never tried. The finally always closes the channel and takes the link down,
        /// whatever the outcome.
        /// </summary>
        private void DataLinkConnected()
        {
            try
            {
                var serviceAddressList = ServerAddressListHelper.GetServerAddressList();
                var workingServiceAddress = string.Empty;
                bool foundWorkingServiceAddress = false;

                foreach (var serviceAddressUri in serviceAddressList)
                {
                    bool networkAddressProblem;
                    if (TryConnection(serviceAddressUri, _installationId, out networkAddressProblem))
                    {
                        ServerAddressListHelper.SaveLastKnownGoodTransferServiceAddress(serviceAddressUri);
                        workingServiceAddress = serviceAddressUri;
                        foundWorkingServiceAddress = true;
                        break;
                    }

                    if (networkAddressProblem == false)
                        break;
                }

                if (foundWorkingServiceAddress)
                {
                    AuthenticationComplete();
                    // Each retry reconnects only to the address that worked and runs the whole
                    // session again. Choices, user sync and downloads are repeated too, and the
                    // upload resumes from the offset the server reports.
                    while (IsTransferRetryRequired())
                    {
                        _transferState.RetryCount++;
                        // Each session's flag tells of its own chunks only.
                        _transferState.UploadEmailDataTimedOut = false;

                        LogTransferStatus("Retrying transfer");
                        LogTransferStatus($"Transfer Retry: {_transferState.RetryCount}");

                        // The previous session's channel is closed before a new one is opened on
                        // the same address.
                        CloseWcfConnection();
                        bool networkAddressProblem;
                        // A failed sign-in on a retry ends the retrying; a different address is
                        // not tried here.
                        if (TryConnection(workingServiceAddress, _installationId, out networkAddressProblem))
                        {
                            LogTransferStatus("Transfer Retry: authenticated with the server.");
                            AuthenticationComplete();
                        }
                        else
                        {
                            LogTransferStatus("Transfer Retry: failed to authenticate with the server.");
                            LogTransferStatus("Transfer Retry: cannot continue retrying.");
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
            }
            finally
            {
                CloseWcfConnection();
                DisconnectDataLink();
            }
        }

        /// <summary>
        /// Opens a new channel to the given address and signs in. networkAddressProblem is only
        /// meaningful when this returns false; a refused connection sets it.
        /// </summary>
        private bool TryConnection(string address, InstallationId installationId, out bool networkAddressProblem)
        {
            try
            {
                InitialiseWcfConnection(address);
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                // Mono connects when the channel is created, and reports a refused connection this
                // way rather than as EndpointNotFound.
                networkAddressProblem = true;
                LogTransferStatus(ex);
                return false;
            }
            // LoginToServer sets networkAddressProblem on every path, so the out value is always
            // assigned.
            return LoginToServer(installationId, _clientVersion, out networkAddressProblem);
        }

        /// <summary>
        /// Aborts any previous channel and closes its factory before creating new ones, so only one
        /// channel is live. Creating the channel is where a refused connection can surface as a
        /// SocketException, which TryConnection handles.
        /// </summary>
        private void InitialiseWcfConnection(string serviceAddress)
        {
            CleanUpWcfConnection();

            LogTransferStatus($"Trying server at: {serviceAddress}");
            _wcfClientFactory = new NetTcpClient<IEmailTransferService>(serviceAddress);
            _wcfClient = _wcfClientFactory.CreateChannel();
        }

        /// <summary>
        /// The graceful shutdown, used between and after sessions. A channel is still aborted
        /// rather than closed when it is Faulted.
        /// </summary>
        private void CloseWcfConnection()
        {
            CloseWcfClient();
            CloseWcfClientFactory();
        }

        /// <summary>
        /// The forced shutdown used before a new connection: the old channel is always aborted,
        /// because its state does not matter once it is being replaced.
        /// </summary>
        private void CleanUpWcfConnection()
        {
            CloseWcfClient(true);
            CloseWcfClientFactory();
        }

        /// <summary>
        /// A WCF channel in the Faulted state cannot be closed normally, so it is aborted instead,
        /// and one already Closed is left as it is. A proxy that is not an IClientChannel is simply
        /// dropped. Errors here go only to the log at Info level and never to TransferError.
        /// </summary>
        private void CloseWcfClient(bool forceAbortConnection = false)
        {
            try
            {
                if (_wcfClient != null)
                {
                    var channel = _wcfClient as IClientChannel;

                    if(channel != null)
                    {
                        Logger.Debug($"WCF Client Channel State: {channel.State}");

                        if (forceAbortConnection || channel.State == CommunicationState.Faulted)
                        {
                            Logger.Info("Aborting existing WCF client");
                            channel.Abort();
                        }
                        else if(channel.State != CommunicationState.Closed)
                        {
                            Logger.Info("Closing existing WCF client");
                            channel.Close();
                        }
                    }
                    _wcfClient = null;
                }
            }
            catch (Exception ex)
            {
                Logger.Info(ex);
            }
        }

        /// <summary>
        /// Unlike errors from closing the channel, errors from closing the factory are reported to
        /// TransferError subscribers.
        /// </summary>
        private void CloseWcfClientFactory()
        {
            try
            {
                if (_wcfClientFactory != null)
                {
                    Logger.Debug("Closing WCF client factory");
                    _wcfClientFactory.Close();
                    _wcfClientFactory = null;
                    Logger.Debug("Closed WCF client factory");
                }
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
            }
        }

        /// <summary>
        /// When the transfer is cancelled it returns false without calling the server, and
        /// networkAddressProblem stays false, so DataLinkConnected stops trying addresses. Only a
        /// timeout or an unreachable endpoint marks the address as the problem. A rejected sign-in
        /// or any other exception leaves it false.
        /// </summary>
        private bool LoginToServer(InstallationId installationId, ClientVersionDetail clientVersion, out bool networkAddressProblem)
        {
            networkAddressProblem = false;

            try
            {
                if (_transferState.CancelTransfer) return false;

                LogTransferStatus($"Authenticating Vessel ID: {installationId}");
                if (_wcfClient.Authenticate(installationId.Guid, clientVersion.ClientVersion, clientVersion.MachineName, clientVersion.ClrVersion, clientVersion.OsVersion))
                {
                    LogTransferStatus("Authenticated OK");
                    // A successful sign-in counts as useful work, which resets the transfer
                    // timeout.
                    _transferTimeoutWatcher.UsefulWorkDone();
                    return true;
                }

                LogTransferStatus(new Exception($"Authenticate failed for ID: {installationId}"));
            }
            catch (TimeoutException ex)
            {
                //Try another network address, no point in retrying this one
                networkAddressProblem = true;
                LogTransferStatus(ex);
            }
            catch (EndpointNotFoundException ex)
            {
                //Try another network address, no point in retrying this one
                networkAddressProblem = true;
                LogTransferStatus(ex);
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
            }
            return false;
        }

        /// <summary>
        /// Skipped when cancelled; the channel is then closed by CloseWcfConnection in
        /// DataLinkConnected's finally.
        /// </summary>
        private void LogOffFromServer()
        {
            try
            {
                if (_transferState.CancelTransfer) return;

                LogTransferStatus("Logging off from server");
                _wcfClient.Close();
                _transferTimeoutWatcher.UsefulWorkDone();
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
            }
        }


        /// <summary>
        /// Stored user choices are sent first for every transfer type. A SendAndReceiveEmails
        /// transfer then synchronises users, downloads and then uploads, while
        /// GetInboundEmailListing only fetches the listing; any other type does nothing more. Each
        /// step catches its own errors, so a failure in one does not skip the next, and log-off
        /// always runs last.
        /// </summary>
        private void AuthenticationComplete()
        {
            try
            {
                SendUserChoicesForIncomingEmail();

                if (_transferState.TransferType == TransferType.SendAndReceiveEmails)
                {
                    SynchroniseUserAccounts(_userDatabase);
                    DownloadEmails();
                    UploadEmails();
                }
                else if (_transferState.TransferType == TransferType.GetInboundEmailListing)
                {
                    GetInboundEmailListing();
                }
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
            }
            finally
            {
                LogOffFromServer();
            }
        }

        /// <summary>
        /// Replaces the local user list with the server's. A null list is logged and leaves local
        /// users untouched. A duplicate UserName from the server makes the dictionary Add throw,
        /// which is caught, and nothing is saved. An empty list goes through, and every local user
        /// is then deleted along with their mail store.
        /// </summary>
        private void SynchroniseUserAccounts(IUserDatabase userDatabase)
        {
            try
            {
                if (_transferState.CancelTransfer) return;

                LogTransferStatus("Requesting current user list");
                var userList = _wcfClient.ListUsers();
                _transferTimeoutWatcher.UsefulWorkDone();

                if (userList != null)
                {
                    var serverUserList = new Dictionary<string, UserAccount>();
                    foreach (UserDTO serverUser in userList)
                    {
                        // Copies each server user, including the password and prepay balance, into
                        // the UserAccount that is saved locally.
                        serverUserList.Add(serverUser.UserName, new UserAccount(serverUser.UserName, serverUser.Password, serverUser.EmailAddress, serverUser.IsClientAdmin, serverUser.PrePayAccountBalance));
                    }

                    SaveUsersToLocalDatabase(serverUserList, userDatabase);
                }
                else
                {
                    LogTransferStatus("Null user list returned by the server");
                }
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
            }
        }

        /// <summary>
        /// Every server user is saved first, whether new or existing. Local accounts whose user
        /// name is not a server key are then deleted, together with their mail store. The names to
        /// delete are gathered in a separate list before any deletion, so the account listing is
        /// not changed while it is being scanned.
        /// </summary>
        private void SaveUsersToLocalDatabase(IDictionary<string, UserAccount> serverUserList, IUserDatabase userDatabase)
        {
            DirectoryInfo mailStoreRoot = new MailServerDataFolder().MailStoreDirectory;

            //Save the users
            foreach (var serverUser in serverUserList.Values)
            {
                LogTransferStatus($"Saving User: {serverUser.Username} Email: {serverUser.EmailAddress}");
                userDatabase.SaveUser(serverUser);
            }

            //Delete users who are no longer on the server
            IList<UserAccount> localUserAccounts = userDatabase.ListUserAccounts();

            List<UserAccount> localUsersToBeDeleted = new List<UserAccount>();

            foreach (UserAccount localUser in localUserAccounts)
            {
                if (!serverUserList.ContainsKey(localUser.Username))
                {
                    localUsersToBeDeleted.Add(localUser);
                }
            }

            foreach (UserAccount localUser in localUsersToBeDeleted)
            {
                LogTransferStatus($"Deleting User: {localUser.Username} Email: {localUser.EmailAddress}");
                new MailStore(localUser.EmailAddress, mailStoreRoot).DeleteUserMailStore();
                userDatabase.DeleteUser(localUser.Username);
            }
        }

        /// <summary>
        /// Deletes old sent items, compresses each user's outbox into the outbound queue, then
        /// uploads every queued zip in turn. A zip is deleted only after a complete upload or a
        /// TooLarge reply, so any other zip stays queued and is offered again by a later pass.
        /// </summary>
        private void UploadEmails()
        {
            try
            {
                if (_transferState.CancelTransfer) return;

                DeleteOldSentItems();

                PrepareOutboundZipFiles();

                EmailTransferQueue emailQueue = new EmailTransferQueue();
                FileInfo[] outboundZipFiles = emailQueue.OutboundEmails;

                if (outboundZipFiles.Length == 0)
                    LogTransferStatus("No emails to upload");
                else if (outboundZipFiles.Length == 1)
                    LogTransferStatus("1 email to upload");
                else
                    LogTransferStatus($"{outboundZipFiles.Length} emails to upload");

                foreach (FileInfo zipFile in outboundZipFiles)
                {
                    if (_transferState.CancelTransfer) return;

                    // The sender comes from the x-sender header of the zipped email. A zip without
                    // one is skipped and stays queued.
                    string emailSender = GetEmailSenderAddress(zipFile);
                    if (string.IsNullOrEmpty(emailSender))
                    {
                        LogTransferStatus($"Warning: x-sender header not set, cannot send: {zipFile.Name}");
                    }
                    else
                    {
                        EmailFileDTO emailToUpload = new EmailFileDTO
                        {
                            FileName = zipFile.Name,
                            FileSize = zipFile.Length,
                            UserEmailAddress = emailSender
                        };
                        UploadEmail(emailToUpload, zipFile);

                        // A chunk timeout inside UploadEmail is caught there, so this flag is the
                        // only sign of it. Leaving the loop lets DataLinkConnected reconnect, and
                        // the remaining zips are taken up on that retry.
                        if (_transferState.UploadEmailDataTimedOut) break;
                    }
                }
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
            }
        }

        private static string GetEmailSenderAddress(FileInfo zippedEmailFile)
        {
            Email.Email email = EmailParser.ParseZippedEmailFile(zippedEmailFile);
            return email.XSender;
        }

        /// <summary>
        /// Runs under _syncLock, so an outside call and the call from UploadEmails cannot compress
        /// the same outbox file twice. Each outbox email is first added to the queue as a zip and
        /// only then moved to sent items. Any exception stops the remaining emails and users, and
        /// they are handled on a later run.
        /// </summary>
        public void PrepareOutboundZipFiles()
        {
            try
            {
                lock (_syncLock)
                {
                    EmailTransferQueue emailQueue = new EmailTransferQueue();
                    foreach (UserAccount user in _userDatabase.ListUserAccounts())
                    {
                        MailStore mailStore = new MailStore(user.EmailAddress, _mailstoreRootFolder);
                        foreach (FileInfo originalEmailEmlFile in mailStore.OutboxEmails)
                        {
                            LogTransferStatus($"Compressing email for User: {user.EmailAddress}");
                            Logger.Info($"Compressing {StringUtility.FormatStringKilobytes(originalEmailEmlFile.Length)} file: {originalEmailEmlFile.FullName}");
                            FileInfo zipFile = emailQueue.AddEmailToOutboundQueue(originalEmailEmlFile);

                            FileInfo sentItem = mailStore.MoveEmailToSentItems(originalEmailEmlFile);
                            Logger.Info($"Moved email to sent items: {sentItem.FullName}");
                            LogTransferStatus($"Compressed email size: {StringUtility.FormatStringKilobytes(zipFile.Length)}");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
            }
        }

        /// <summary>
        /// Runs for every local user in turn; an exception for one user stops the cleanup for the
        /// users after it.
        /// </summary>
        private void DeleteOldSentItems()
        {
            try
            {
                foreach (UserAccount user in _userDatabase.ListUserAccounts())
                {
                    MailStore mailStore = new MailStore(user.EmailAddress, _mailstoreRootFolder);
                    mailStore.DeleteOldSentItems();
                }
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
            }
        }

        /// <summary>
        /// InitialiseStoreEmail returns a status and, through offset, how many bytes the server
        /// already holds, which becomes the resume point. OK sends the data. InsufficientCredit
        /// sends the user a notice and keeps the zip, and ServerError is only logged. TooLarge
        /// sends a notice and deletes the zip, so it is never retried. Any other value does
        /// nothing.
        /// </summary>
        private void UploadEmail(EmailFileDTO email, FileInfo file)
        {
            try
            {
                Logger.Info($"Uploading email file: {file.Name}");
                LogTransferStatus($"Uploading email for user: {email.UserEmailAddress} Size: {StringUtility.FormatStringKilobytes(file.Length)}");


                long offset;
                var uploadResult = _wcfClient.InitialiseStoreEmail(email, out offset);
                _transferTimeoutWatcher.UsefulWorkDone();

                if (uploadResult == InitialiseStoreEmailReturn.OK)
                {
                    UploadEmailFileData(email, file, offset);
                }
                else if (uploadResult == InitialiseStoreEmailReturn.InsufficientCredit)
                {
                    LogTransferStatus($"{email.UserEmailAddress} has insufficient credit to send {StringUtility.FormatStringKilobytes(file.Length)} email.");
                    EmailNoticeHelper.SendNoticeOfInsufficientCreditForEmail(email.UserEmailAddress, _mailstoreRootFolder, _insufficientCreditUsers);
                }
                else if (uploadResult == InitialiseStoreEmailReturn.ServerError)
                {
                    LogTransferStatus($"Unknown server error initialising email upload for: {file.Name}");
                }
                else if (uploadResult == InitialiseStoreEmailReturn.TooLarge)
                {
                    LogTransferStatus($"{StringUtility.FormatStringKilobytes(file.Length)} email too large for User Size Limit.");
                    EmailNoticeHelper.SendNoticeOfOverSizeOutboundEmail(email, file, _mailstoreRootFolder);
                    file.Delete();
                    Logger.Info($"Deleted file: {file.Name}");
                }
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
            }
        }

        /// <summary>
        /// Sends the zip from the server's offset in chunks, and each StoreEmailData call returns
        /// the server's new offset. For example, with a chunk size of 4096, a 10000-byte file and
        /// an offset of 0, chunks of 4096, 4096 and 1808 bytes go out, and the next read returns 0.
        /// Completion is judged by the server's last offset, so the zip is deleted only when that
        /// offset reaches the file length. If the server already holds the whole file, nothing is
        /// sent and the zip is deleted.
        /// </summary>
        private void UploadEmailFileData(EmailFileDTO email, FileInfo file, long offset)
        {
            if (offset > 0)
                LogTransferStatus($"Server already has {StringUtility.FormatStringKilobytes(offset)} of the email.");

            if (offset < file.Length)
            {
                OnFileUploadStarting(email);

                using (FileStream stream = new FileStream(file.FullName, FileMode.Open))
                {
                    stream.Seek(offset, SeekOrigin.Begin);

                    byte[] buffer = new byte[_emailUploadFileDataChunkSize];
                    while (true)
                    {
                        var dataBytesRead = stream.Read(buffer, 0, _emailUploadFileDataChunkSize);
                        if (dataBytesRead == 0)
                            break;

                        // Copying into an array of the exact length read keeps the last, shorter
                        // chunk from carrying bytes left over from the previous read.
                        byte[] fileData = new byte[dataBytesRead];
                        Array.Copy(buffer, fileData, dataBytesRead);

                        try
                        {
                            // Cleared before each call, so the flag describes only the latest
                            // chunk. A timeout sets it and rethrows; any other exception leaves it
                            // false, so no retry follows.
                            _transferState.UploadEmailDataTimedOut = false;
                            offset = _wcfClient.StoreEmailData(fileData);
                        }
                        catch (TimeoutException)
                        {
                            _transferState.UploadEmailDataTimedOut = true;
                            throw;
                        }

                        OnFileUploadProgress(email, offset);
                        _transferTimeoutWatcher.UsefulWorkDone();
                    }

                    stream.Close();
                }
            }

            if (offset >= file.Length)
            {
                LogTransferStatus("Email uploaded OK.");
                OnFileUploadComplete(email);

                file.Delete();
                Logger.Info($"Deleted File: {file.Name}");
            }
        }

        /// <summary>
        /// Handlers receive the server's list as it was returned, which may be null or empty.
        /// </summary>
        private void GetInboundEmailListing()
        {
            try
            {
                if (_transferState.CancelTransfer) return;

                OnInboundEmailListingStarting();

                IList<InboundQueueEmailDTO> queuedEmails = _wcfClient.ListInboundEmails();
                _transferTimeoutWatcher.UsefulWorkDone();

                OnInboundEmailListingComplete(queuedEmails);
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
            }
        }


        /// <summary>
        /// Logs the email's details and records the choice. The choice reaches the server only at
        /// the start of the next session, so email.File must be non-null.
        /// </summary>
        public void IncomingEmailIsHighPriority(InboundQueueEmailDTO email)
        {
            Logger.Info("The following email will be downloaded with High Priority:");
            Logger.Info($"  From: {email.From}");
            Logger.Info($"  To: {email.To}");
            Logger.Info($"  Subject: {email.Subject}");
            Logger.Info($"  FileName: {email.File.FileName}");
            Logger.Info($"  User Account: {email.File.UserEmailAddress}");

            RecordUserChoiceForIncomingEmail(email.File.FileName, IncomingEmailUserChoice.HighPriority);
        }

        public void IncomingEmailIsNormalPriority(InboundQueueEmailDTO email)
        {
            Logger.Info("The following email will be downloaded with Normal Priority:");
            Logger.Info($"  From: {email.From}");
            Logger.Info($"  To: {email.To}");
            Logger.Info($"  Subject: {email.Subject}");
            Logger.Info($"  FileName: {email.File.FileName}");
            Logger.Info($"  User Account: {email.File.UserEmailAddress}");

            RecordUserChoiceForIncomingEmail(email.File.FileName, IncomingEmailUserChoice.NormalPriority);
        }

        public void IncomingEmailIsUnwanted(InboundQueueEmailDTO email)
        {
            Logger.Info("The following email will be deleted without download:");
            Logger.Info($"  From: {email.From}");
            Logger.Info($"  To: {email.To}");
            Logger.Info($"  Subject: {email.Subject}");
            Logger.Info($"  FileName: {email.File.FileName}");
            Logger.Info($"  User Account: {email.File.UserEmailAddress}");

            RecordUserChoiceForIncomingEmail(email.File.FileName, IncomingEmailUserChoice.Unwanted);
        }

        /// <summary>
        /// The last choice recorded for a file name wins; the dictionary holds at most one choice
        /// per file.
        /// </summary>
        private void RecordUserChoiceForIncomingEmail(string fileName, IncomingEmailUserChoice choice)
        {
            lock (_syncLock)
            {
                if (_incomingEmailUserChoices.ContainsKey(fileName))
                {
                    _incomingEmailUserChoices[fileName] = choice;
                }
                else
                {
                    _incomingEmailUserChoices.Add(fileName, choice);
                }
            }
        }

        /// <summary>
        /// Sent at the start of every session, from a copy taken under the lock. The copied choices
        /// are removed in finally even when a send fails, so choices that were not delivered are
        /// dropped rather than resent; a choice recorded meanwhile stays for the next session.
        /// </summary>
        private void SendUserChoicesForIncomingEmail()
        {
            // Starts empty, so the finally block can run even when taking the copy fails.
            var choices = new Dictionary<string, IncomingEmailUserChoice>();
            try
            {
                lock (_syncLock)
                {
                    // The copy lets the server calls run without holding the lock, so callers can
                    // keep recording choices in the meantime.
                    choices = new Dictionary<string, IncomingEmailUserChoice>(_incomingEmailUserChoices);
                }
                foreach (var incomingFileName in choices.Keys)
                {
                    // An unknown choice value sends nothing, yet its entry is still removed in the
                    // finally.
                    switch (choices[incomingFileName])
                    {
                        case IncomingEmailUserChoice.HighPriority:
                            _wcfClient.IncomingEmailIsHighPriority(incomingFileName);
                            break;

                        case IncomingEmailUserChoice.NormalPriority:
                            _wcfClient.IncomingEmailIsNormalPriority(incomingFileName);
                            break;

                        case IncomingEmailUserChoice.Unwanted:
                            _wcfClient.IncomingEmailIsUnwanted(incomingFileName);
                            break;
                    }

                    _transferTimeoutWatcher.UsefulWorkDone();
                }
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
            }
            finally
            {
                lock (_syncLock)
                {
                    // Removes a copied choice only if it was not changed since the copy.
                    foreach (var choice in choices)
                    {
                        ((ICollection<KeyValuePair<string, IncomingEmailUserChoice>>)_incomingEmailUserChoices).Remove(choice);
                    }
                }
            }
        }

        /// <summary>
        /// Asks the server for the next email until it returns null, and the cancel flag is checked
        /// before each request. DownloadEmail catches its own errors, so one failed email does not
        /// end the loop; an exception from GetNextEmailDetails does end it.
        /// </summary>
        private void DownloadEmails()
        {
            try
            {
                while (true)
                {
                    if (_transferState.CancelTransfer) return;

                    EmailFileDTO email = _wcfClient.GetNextEmailDetails();
                    _transferTimeoutWatcher.UsefulWorkDone();

                    if (email == null)
                        break;

                    DownloadEmail(email);
                }

                LogTransferStatus("No more emails to download.");
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
            }
        }

        /// <summary>
        /// The length of any partial file already on disk is the resume offset. For example, with
        /// an email of 5000 bytes and 2000 bytes already local, data is requested from 2000, and
        /// each append returns the new file length. Data is requested until GetEmailData returns
        /// null. A file still shorter than FileSize is kept for a later session.
        /// </summary>
        private void DownloadEmail(EmailFileDTO email)
        {
            try
            {
                Logger.Info($"Downloading file: {email.FileName}");
                LogTransferStatus(
                    $"Downloading email for: {email.UserEmailAddress} Size: {StringUtility.FormatStringKilobytes(email.FileSize)}");

                // The server is told which email is being fetched before any data is requested,
                // even when the local copy is already complete.
                _wcfClient.InitialiseGetEmail(email);
                _transferTimeoutWatcher.UsefulWorkDone();

                EmailTransferQueue queue = new EmailTransferQueue();
                FileInfo file = queue.GetInboundEmailFileInfo(email.FileName);

                long offset = file.Exists ? file.Length : 0;
                if (offset < email.FileSize)
                {
                    OnFileDownloadStarting(email);

                    byte[] fileData;
                    while ((fileData = _wcfClient.GetEmailData(offset)) != null)
                    {
                        _transferTimeoutWatcher.UsefulWorkDone();

                        offset = FileUtility.AppendFileData(file, fileData);

                        OnFileDownloadProgress(email, offset);
                    }

                    // FileInfo caches its length, so it is refreshed before the size is compared
                    // below.
                    file.Refresh();
                }
                else
                    LogTransferStatus($"Already have the full {StringUtility.FormatStringKilobytes(email.FileSize)} email for: {email.UserEmailAddress}");

                if (file.Length >= email.FileSize)
                {
                    EmailZipFileDownloaded(email, file);
                }
                else
                {
                    //Email isn't fully downloaded yet.
                    Logger.Info($"Partial file downloaded to: {file.Name}");
                    LogTransferStatus($"Partial email downloaded for: {email.UserEmailAddress}");
                }
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
            }
        }

        /// <summary>
        /// The download is acknowledged to the server before the zip is unzipped, beside it in the
        /// same folder. The zip is then deleted, EmailFileReceived is raised, the email is stored
        /// in the user's mailbox, and the unzipped copy is deleted. An exception at any step
        /// propagates to DownloadEmail's catch.
        /// </summary>
        private void EmailZipFileDownloaded(EmailFileDTO email, FileInfo zipFile)
        {
            _wcfClient.AcknowledgeGetEmail(email);
            _transferTimeoutWatcher.UsefulWorkDone();
            OnFileDownloadComplete(email);
            Logger.Info($"File downloaded to: {zipFile.FullName}");
            LogTransferStatus("Email downloaded OK.");

            FileInfo downloadedEmailFile = ZipEmailFileUtility.UnzipEmailFile(zipFile, zipFile.DirectoryName);
            zipFile.Delete();
            Logger.Info($"Unzipped email to: {downloadedEmailFile.FullName}");

            OnEmailFileReceived(downloadedEmailFile);
            IMailStore mailStore = new MailStore(email.UserEmailAddress, _mailstoreRootFolder);
            mailStore.StoreInboundEmail(downloadedEmailFile);

            downloadedEmailFile.Delete();
            Logger.Info($"Email added to Inbox for: {email.UserEmailAddress}");
        }

        #region DataLinkController
        /// <summary>
        /// A new controller is obtained for each transfer from the satellite settings. The two
        /// handlers attached here are removed again by DisposeDataLinkController.
        /// </summary>
        private void InitialiseDataLinkController()
        {
            try
            {
                _satelliteTerminalController = _satelliteTerminalControllerFactory.GetTerminalController(_mailServerSettings.SatelliteConfiguration);
                _satelliteTerminalController.ConnectionStatus += TerminalControllerConnectionStatus;
                _satelliteTerminalController.Exception += TerminalControllerException;
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
            }
        }

        /// <summary>
        /// The timeout watcher is created before Initialise, so it exists when status events arrive
        /// and the session's server calls report useful work.
        /// </summary>
        private void ConnectDataLink()
        {
            try
            {
                LogTransferStatus($"Connecting satellite data link: {_satelliteTerminalController.TerminalName}");

                InitialiseTransferTimeoutWatcher();

                _satelliteTerminalController.Initialise();
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
                // A failed start brings no terminal event that would end the transfer, so the link
                // is taken down here; with or without a controller that leads to TransferComplete.
                DisconnectDataLink();
            }
        }

        /// <summary>
        /// A terminal exception is reported and the link is taken down, which leads on to the end
        /// of the transfer.
        /// </summary>
        private void TerminalControllerException(object source, SatelliteExceptionEventArgs e)
        {
            try
            {
                LogTransferStatus(e.Exception);
                DisconnectDataLink();
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
            }
        }

        /// <summary>
        /// Drives the transfer as the link changes state. Once Initialised the link is moved to
        /// Connecting, and then the terminal is told to connect unless the transfer was cancelled.
        /// Connected runs the whole mail session on this event's thread. Disconnected closes the
        /// terminal, Closed marks it Disposed, and Disposed ends the transfer.
        /// </summary>
        private void TerminalControllerConnectionStatus(object source, ConnectionStatusEventArgs e)
        {
            try
            {
                LogTransferStatus($"Satellite Connection Status: {e.ConnectionStatusMessage}");

                switch (e.ConnectionStatus)
                {
                    case TerminalConnectionStatus.Initialised:
                        _satelliteTerminalController.SatelliteConnectionStatus = TerminalConnectionStatus.Connecting;
                        break;

                    case TerminalConnectionStatus.Connecting:
                        // A transfer cancelled before the terminal connects closes the controller
                        // instead of connecting it.
                        if (!_transferState.CancelTransfer)
                            _satelliteTerminalController.Connect();
                        else
                            CloseDataLinkController();    //Close the connection
                        break;

                    case TerminalConnectionStatus.Connected:
                        DataLinkConnected();
                        break;

                    case TerminalConnectionStatus.Disconnected:
                        CloseDataLinkController();
                        break;

                    case TerminalConnectionStatus.Closed:
                        _satelliteTerminalController.SatelliteConnectionStatus = TerminalConnectionStatus.Disposed;
                        break;

                    case TerminalConnectionStatus.Disposed:
                        DisposeDataLinkController();
                        break;
                }
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
            }
        }

        /// <summary>
        /// The action depends on the current status. Connected calls Disconnect, and the status
        /// handler then closes and disposes the controller. Disposed disposes it at once, and any
        /// other status closes it. With no controller, only the watcher is closed, which still
        /// raises TransferComplete. It runs after each session, on a terminal exception, on a
        /// watcher timeout and after a failed start.
        /// </summary>
        private void DisconnectDataLink()
        {
            try
            {
                if (_satelliteTerminalController != null)
                {
                    LogTransferStatus("Disconnecting satellite data link");

                    //Disconnect if connected:
                    if (_satelliteTerminalController.SatelliteConnectionStatus == TerminalConnectionStatus.Connected)
                    {
                        _satelliteTerminalController.Disconnect();
                    }
                    else if (_satelliteTerminalController.SatelliteConnectionStatus == TerminalConnectionStatus.Disposed)
                    {
                        DisposeDataLinkController();
                    }
                    else
                    {
                        CloseDataLinkController();
                    }
                }
                else
                    CloseTransferTimeoutWatcher();
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
            }
        }

        /// <summary>
        /// After Close, the Closed status is handled by marking the controller Disposed, which
        /// leads to its disposal.
        /// </summary>
        private void CloseDataLinkController()
        {
            try
            {
                LogTransferStatus("Closing satellite terminal control");
                _satelliteTerminalController.Close();
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
            }
        }

        /// <summary>
        /// Unhooks both handlers so the old controller can no longer drive this client, and clears
        /// the field. Its finally always closes the watcher, which ends the transfer.
        /// </summary>
        private void DisposeDataLinkController()
        {
            try
            {
                if (_satelliteTerminalController != null)
                {
                    _satelliteTerminalController.ConnectionStatus -= TerminalControllerConnectionStatus;
                    _satelliteTerminalController.Exception -= TerminalControllerException;
                    _satelliteTerminalController = null;
                }
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
            }
            finally
            {
                CloseTransferTimeoutWatcher();
            }
        }
        #endregion

        /// <summary>
        /// 120 is passed to ConnectionMonitor. When the monitor raises TimeOut, the link is
        /// disconnected.
        /// </summary>
        private void InitialiseTransferTimeoutWatcher()
        {
            _transferTimeoutWatcher = new ConnectionMonitor(120);
            _transferTimeoutWatcher.TimeOut += TransferTimeoutWatcherTimeOut;
        }

        /// <summary>
        /// A timeout only starts the link teardown; the session's own steps are not stopped here.
        /// </summary>
        private void TransferTimeoutWatcherTimeOut(object sender, EventArgs e)
        {
            try
            {
                DisconnectDataLink();
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
            }
        }

        /// <summary>
        /// Unhooks, closes and clears the watcher. Its finally raises TransferComplete on every
        /// call, even when there was no watcher, which makes this the one place where a transfer is
        /// marked finished.
        /// </summary>
        private void CloseTransferTimeoutWatcher()
        {
            try
            {
                if (_transferTimeoutWatcher != null)
                {
                    _transferTimeoutWatcher.TimeOut -= TransferTimeoutWatcherTimeOut;
                    _transferTimeoutWatcher.Close();
                    _transferTimeoutWatcher = null;
                }
            }
            catch (Exception ex)
            {
                LogTransferStatus(ex);
            }
            finally
            {
                OnTransferComplete();
            }
        }
    }
}
