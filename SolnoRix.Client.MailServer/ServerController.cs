/*
 * Runs the local mail service. Start loads the working settings and installation identifier and
 * reads the auto file transfer configuration. It then brings up two timers, an email transfer
 * client, a network control service, and POP3 and SMTP listeners that share one user database and
 * mail store factory. Both timers fire once per start and are restarted by their handlers, and the
 * transfer timer is restarted only after a transfer reports completion, so runs never overlap.
 * Stop sets a flag under _syncLock and stops the timers; every restart checks that flag under the
 * same lock, so no timer resumes once Stop has taken it. Each step logs its own exceptions rather
 * than throwing to the caller.
 */
using System;
using System.Configuration;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.Threading;
using System.Timers;
using SolnoRix.Client.AutoFileTransfer;
using SolnoRix.Client.AutoFileTransfer.Configuration;
using SolnoRix.Client.MailServer.Configuration;
using SolnoRix.Client.MailServer.Data;
using SolnoRix.Client.MailServer.EmailStorage;
using SolnoRix.Client.MailServer.Events;
using SolnoRix.Client.MailServer.MailServerControl;
using SolnoRix.Client.MailServer.Pop3;
using SolnoRix.Client.MailServer.Smtp;
using SolnoRix.Client.MailServer.Transfer;
using SolnoRix.Client.Satellite;
using SolnoRix.Configuration;
using SolnoRix.Diagnostics;
using SolnoRix.Network.Protocol;
using SolnoRix.Network.SocketServer;
using SolnoRix.Utility;
using SolnoRix.Wcf;
using NLog;
using Timer = System.Timers.Timer;

namespace SolnoRix.Client.MailServer
{
    /// <summary>
    /// Start and Stop are the only public entry points apart from GetUserDatabase; everything else
    /// runs from them or from timer and transfer client callbacks.
    /// </summary>
    public class ServerController
    {
        #region Fields

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private IEmailTransferClient _emailTransferClient;
        private Timer _timer;
        /// <summary>
        /// Set by Stop under _syncLock; once true, neither timer handler restarts its timer.
        /// </summary>
        private bool _isStopCalled;
        /// <summary>
        /// MinValue makes the first two-minute check in IsTimeForATransfer pass; afterwards it
        /// holds the UTC time at which the latest transfer began.
        /// </summary>
        private DateTime _lastTransferDateUtc = DateTime.MinValue;
        private Listener _pop3Server;
        private Listener _smtpServer;
        private InstallationId _installationId;
        /// <summary>
        /// Guards _isStopCalled together with both timer restarts and the TransferComplete
        /// unsubscribe.
        /// </summary>
        private readonly object _syncLock = new object();
        private MailServerSettings _mailServerSettings;
        /// <summary>
        /// Stays null when the AFT settings could not be loaded; every AFT step then returns
        /// without doing any work.
        /// </summary>
        private AftSection _aftConfiguration;
        private Timer _aftTimer;
        private NetTcpServiceHost<MailServerControlService, IMailServerControl> _mailServerControlHost;
        /// <summary>
        /// True when the user database file was missing at start; IsTimeForATransfer consumes it
        /// once, clearing it on the first check outside the two-minute window.
        /// </summary>
        private bool _executeTransferAtStartup;

        #endregion

        #region Events

        /// <summary>
        /// Raised at the very start of Start, before logging is set up.
        /// </summary>
        public event EventHandler Starting;

        public event EventHandler Started;

        public event EventHandler Stopping;

        /// <summary>
        /// Raised only after the listeners and the control host have been closed.
        /// </summary>
        public event EventHandler Stopped;

        #endregion

        #region Methods

        /// <summary>
        /// Sends logging to a text file in the mail data folder; a failure goes to Trace instead,
        /// since the file target may not exist, and start-up carries on.
        /// </summary>
        private static void InitialiseLogging()
        {
            try
            {
                var logfile = new FileInfo(Path.Combine(new MailServerDataFolder().DataFolder.FullName, "Mail.Service.Log.Txt"));
                Log.AddDefaultFileLogTarget(logfile);
                Log.WriteLogHeader();
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError(String.Format("Exception in initialise logging: {0}", e.Message));
            }
        }

        /// <summary>
        /// Starts the controller.
        /// </summary>
        public void Start()
        {
            // Started is raised only if nothing escapes this try. The helper methods below catch
            // and log their own exceptions, so Started still fires when, for example, a listener
            // fails to start.
            try
            {
                if (Starting != null)
                {
                    Starting(this, new EventArgs());
                }

                InitialiseLogging();

                var dataFolder = new MailServerDataFolder();
                var localSettingsFile = new ClientSpecificSettingsFile(MailServerSettings.InitialSettingsFileName, MailServerSettings.WorkingSettingsFileName, dataFolder.DataFolder);

                // On first run a working copy of the settings file is created; on later runs the
                // existing working copy is read as it is.
                if (!localSettingsFile.Exists)
                {
                    Logger.Info(String.Format("Creating a working copy of the client specific settings file: {0}", localSettingsFile.FullName));
                    localSettingsFile.CreateWorkingCopy();
                }

                Logger.Info(String.Format("Local settings file is: {0}", localSettingsFile.FullName));

                var settingsReader = new ConfigurationReaderWriter(localSettingsFile.FullName);
                _mailServerSettings = new MailServerSettings(settingsReader);

                ReadInstallationIdentifier();
                // Checked before GetUserDatabase opens the file below; a missing database requests
                // one transfer at the first timer tick, because _lastTransferDateUtc still starts
                // at MinValue.
                _executeTransferAtStartup = !UserDatabaseXmlFileExists();
                Logger.Info(string.Format("User DB file is: {0}", GetUserDatabaseXmlFilePath()));

                // Must run before InitialiseAftTimer, which reads the _aftConfiguration this
                // method sets.
                ReadConfigurationSettingsForAutoFileTransfer();
                InitialiseAftTimer();

                // initialise EmailTransferClient
                _emailTransferClient = new EmailTransferClient(_mailServerSettings, new TerminalControllerFactory());
                // Subscribed before the control host receives the client, so email files received
                // through the client reach the incoming AFT rules.
                _emailTransferClient.EmailFileReceived += EmailTransferClientEmailFileReceived;


                // initialise timer for checking if time for transfer
                InitialiseTransferTimer();

                // initialise mail server control service host
                InitialiseMailServerControlHost(_emailTransferClient);

                // One user database and one mail store factory are shared by both listeners and by
                // every handler their factories create.
                IMailStoreFactory mailStoreFactory = new MailStoreFactory(dataFolder.MailStoreDirectory);
                IUserDatabase userAuthentication = GetUserDatabase();

                // POP3 starts before SMTP; if one fails the other still starts, because each
                // method catches its own exceptions.
                StartPop3Server(userAuthentication, mailStoreFactory);
                StartSmtpServer(userAuthentication, mailStoreFactory);

                if (Started != null)
                {
                    Started(this, new EventArgs());
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Stops the controller.
        /// </summary>
        public void Stop()
        {
            // Timers are halted under the lock first so that no transfer or AFT check is
            // rescheduled, then the listeners close and the control host stops. A transfer already
            // running is not waited for; its completion handler sees _isStopCalled and leaves the
            // timer stopped.
            try
            {
                if (Stopping != null)
                {
                    Stopping(this, new EventArgs());
                }

                Logger.Info("Server is stopping");

                lock (_syncLock)
                {
                    _isStopCalled = true;

                    if (_timer != null)
                    {
                        _timer.Stop();
                    }
                    if (_aftTimer != null)
                    {
                        _aftTimer.Stop();
                    }
                }

                if (_pop3Server != null)
                {
                    _pop3Server.Close();
                }

                if (_smtpServer != null)
                {
                    _smtpServer.Close();
                }

                if (_mailServerControlHost != null)
                {
                    _mailServerControlHost.StopService();
                }

                if (Stopped != null)
                {
                    Stopped(this, new EventArgs());
                }

                Logger.Info("Server has stopped");
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Builds a new XmlUserDatabase over UserAccountDb.xml in the data folder on each call;
        /// Start passes its single instance to both listeners.
        /// </summary>
        public static IUserDatabase GetUserDatabase()
        {
            return new XmlUserDatabase(GetUserDatabaseXmlFilePath());
        }

        private static string GetUserDatabaseXmlFilePath()
        {
            return Path.Combine(new MailServerDataFolder().DataFolder.FullName, "UserAccountDb.xml");
        }

        private static bool UserDatabaseXmlFileExists()
        {
            return File.Exists(GetUserDatabaseXmlFilePath());
        }

        /// <summary>
        /// Reads the installation identifier.
        /// </summary>
        private void ReadInstallationIdentifier()
        {
            _installationId = _mailServerSettings.InstallationIdentifier;
            Logger.Info(String.Format("Installation Identifier: {0}", _installationId));

            // An empty Guid is only logged; transfer timer setup still goes ahead, because
            // InitialiseTransferTimer checks only for null.
            if (_installationId.Guid.Equals(Guid.Empty))
            {
                Logger.Error("The 'Installation Identifier' has not been set.  Contact technical support (technicalsupport@mailservice.example) for your unique 'Installation Identifier'");
            }
        }

        /// <summary>
        /// Starts the pop3 server.
        /// </summary>
        private void StartPop3Server(IUserDatabase authentication, IMailStoreFactory mailStoreFactory)
        {
            try
            {
                var pop3Factory = new Pop3ServerProtocolHandlerFactory(authentication, mailStoreFactory);
                // The factory supplies the listener with POP3 handlers that all share the given
                // database and store factory.
                _pop3Server = new Listener("POP3", pop3Factory);

                Logger.Info(String.Format("Starting POP3 server on port {0}", _mailServerSettings.LocalPop3Port));
                // The port comes from the working settings file loaded in Start.
                _pop3Server.Listen(_mailServerSettings.LocalPop3Port);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Starts the SMTP server.
        /// </summary>
        private void StartSmtpServer(IUserDatabase authentication, IMailStoreFactory mailStoreFactory)
        {
            try
            {
                var smtpFactory = new SmtpServerProtocolHandlerFactory(authentication, mailStoreFactory);
                // The factory supplies the listener with SMTP handlers, each with its own
                // transaction state.
                _smtpServer = new Listener("SMTP", smtpFactory);

                Logger.Info(String.Format("Starting SMTP server on port {0}", _mailServerSettings.LocalSmtpPort));
                _smtpServer.Listen(_mailServerSettings.LocalSmtpPort);
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        /// <summary>
        /// Creates the AFT timer only when outgoing transfer is configured, enabled and lists at
        /// least one file entry; otherwise _aftTimer stays null, which Stop allows for.
        /// </summary>
        private void InitialiseAftTimer()
        {
            try
            {
                if (_aftConfiguration == null) return;
                if (_aftConfiguration.OutgoingFileTransfer == null) return;

                if (!_aftConfiguration.OutgoingFileTransfer.enabled) return;

                if (_aftConfiguration.OutgoingFileTransfer.OutgoingFiles == null) return;
                if (_aftConfiguration.OutgoingFileTransfer.OutgoingFiles.Count <= 0) return;

                Logger.Info(string.Format("AFT Outgoing file checks are set to run every {0} seconds.", _aftConfiguration.OutgoingFileTransfer.interval));

                _aftTimer = new Timer();
                // With AutoReset false the timer ticks once, so a slow folder check cannot overlap
                // the next one; AftTimerElapsed restarts it.
                _aftTimer.AutoReset = false;
                _aftTimer.Elapsed += AftTimerElapsed;   //  occurs at 'interval' seconds
                // interval is in seconds and Timer.Interval in milliseconds, so an interval of 30
                // gives 30000 ms. A zero or negative value makes the setter throw; that is logged
                // and the timer is left unstarted.
                _aftTimer.Interval = _aftConfiguration.OutgoingFileTransfer.interval * 1000;
                _aftTimer.Start();
            }
            catch(Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// Runs every enabled outgoing check and then reschedules. CheckOutgoingAftFolders logs its
        /// own exceptions, so the restart below is still reached.
        /// </summary>
        private void AftTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                CheckOutgoingAftFolders();

                // Checked under the lock that Stop holds, so the timer is not restarted after it.
                lock (_syncLock)
                {
                    if (!_isStopCalled)
                    {
                        _aftTimer.Start();
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

        }

        /// <summary>
        /// Ensures a working AFT settings file exists, creating it when missing, then loads it into
        /// _aftConfiguration.
        /// </summary>
        private void ReadConfigurationSettingsForAutoFileTransfer()
        {
            try
            {
                var workingSettingsFile = AutoFileTransferSettings.WorkingSettingsFile;

                if (!workingSettingsFile.Exists)
                {
                    Logger.Info(string.Format("The working copy of the AFT settings file does not exist: {0}", workingSettingsFile.FullName));
                    AutoFileTransferSettings.CreateWorkingSettingsFile();
                    // FileInfo caches its state, so Refresh is needed for Exists below to see the
                    // newly created file.
                    workingSettingsFile.Refresh();
                    Logger.Info(string.Format("Created the working copy of the AFT settings file: {0}", workingSettingsFile.FullName));
                }

                // Checked again because creation may not have produced the file; in that case
                // _aftConfiguration stays null.
                if (workingSettingsFile.Exists)
                {
                    Logger.Info(string.Format("Loading AFT settings from: {0}", workingSettingsFile.FullName));
                    var configurationSettings = new AutoFileTransferSettings(workingSettingsFile.FullName);
                    _aftConfiguration = configurationSettings.AftConfiguration;
                }
                else
                {
                    Logger.Info(string.Format("AFT settings file does not exist: {0}", workingSettingsFile.FullName));
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }

        }

        /// <summary>
        /// Handles the transfer client's EmailFileReceived event. Every enabled incoming rule scans
        /// the received file, each through a new AftIncoming.
        /// </summary>
        private void EmailTransferClientEmailFileReceived(object source, EmailFileReceivedEventArgs e)
        {
            try
            {
                if (_aftConfiguration == null) return;
                if (_aftConfiguration.IncomingFileTransfer == null) return;

                if (e.EmailFile != null)
                {
                    // Refresh drops cached file state so that Exists reads the file system now.
                    e.EmailFile.Refresh();

                    if (e.EmailFile.Exists)
                    {
                        foreach (IncomingFile incomingFile in _aftConfiguration.IncomingFileTransfer)
                        {
                            if (incomingFile.enabled)
                            {
                                var aftIncoming = new AftIncoming(incomingFile);
                                aftIncoming.CheckEmailForIncomingFiles(e.EmailFile);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// A new AftOutgoing is built for each enabled entry on every tick, so no state carries
        /// over between checks.
        /// </summary>
        private void CheckOutgoingAftFolders()
        {
            try
            {
                if (_aftConfiguration == null) return;
                if (_aftConfiguration.OutgoingFileTransfer == null) return;
                if (_aftConfiguration.OutgoingFileTransfer.OutgoingFiles == null) return;

                foreach (OutgoingFile outgoingFile in _aftConfiguration.OutgoingFileTransfer.OutgoingFiles)
                {
                    if (outgoingFile.enabled)
                    {
                        var aftOutgoing = new AftOutgoing(outgoingFile);
                        aftOutgoing.CheckForFiles();
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.Error(exception);
            }
        }

        /// <summary>
        /// Starts a 20-second poll that asks IsTimeForATransfer whether to run. With a null
        /// installation identifier no timer is created, so no timed transfer ever starts and
        /// RestartTransferTimer is never reached.
        /// </summary>
        private void InitialiseTransferTimer()
        {
            try
            {
                if (_installationId != null)
                {
                    Logger.Info(String.Format("Email transfer is set to run at: {0} (GMT)", _mailServerSettings.TransferTimesGmt));
                    var timeNow = DateTime.UtcNow;
                    Logger.Info(String.Format("Current time is: {0} (GMT)", timeNow.ToString("HH:mm")));

                    _timer = new Timer();
                    // With AutoReset false, TimerElapsed either starts a transfer, whose
                    // completion restarts the timer, or restarts it at once; polling therefore
                    // pauses while a transfer runs.
                    _timer.AutoReset = false;
                    _timer.Elapsed += TimerElapsed;    // Poll for transfer time at this interval
                    _timer.Interval = 20000; //20 sec
                    _timer.Start();
                }
                else
                {
                    Logger.Error("Cannot transfer emails as the 'Installation Identifier' is not set.");
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        private void TimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                if (IsTimeForATransfer)
                {
                    StartEmailTransfer();
                }
                else
                {
                    RestartTransferTimer();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Determine if time is right for email transfer.
        /// Returns true if no transfer has run in the last two minutes and either this is the first check of a new installation
        /// or the current time matches one of the configured transfer times.  False if otherwise.
        /// </summary>
        private bool IsTimeForATransfer
        {
            get
            {
                // Polls arrive every 20 seconds, so a configured minute can match up to three
                // times, and the two-minute guard stops the repeats. Example: a transfer at
                // 14:30:05 sets _lastTransferDateUtc; a poll at 14:30:45 still formats as 14:30
                // but is only 0.67 minutes later, so it returns false.
                var timeNowUtc = DateTime.UtcNow;

                // make sure that a transfer has not already been done in the last two minutes.
                if ((timeNowUtc - _lastTransferDateUtc).TotalMinutes > 2)
                {
                    if (_executeTransferAtStartup)
                    {
                        Logger.Info("This is a new installation (or the database was missing).  Executing a transfer.");
                        _executeTransferAtStartup = false;
                        return true;
                    }

                    // The current UTC time is formatted as 24-hour HH:mm, such as 09:05, and
                    // looked up in the configured transfer times.
                    if (_mailServerSettings.TransferTimesGmt.Contains(timeNowUtc.ToString("HH:mm")))
                    {
                        Logger.Info(String.Format("Time for an email transfer: {0} UTC", timeNowUtc.ToString("HH:mm")));
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Starts the email transfer.
        /// </summary>
        private void StartEmailTransfer()
        {
            try
            {
                // Recorded before starting, so the two-minute guard counts from this attempt even
                // if it fails.
                _lastTransferDateUtc = DateTime.UtcNow;

                // Subscribed before StartTransfer so a completion is not missed even if it is
                // raised during the call. EmailTransferComplete removes the handler, so handlers
                // do not pile up across transfers.
                _emailTransferClient.TransferComplete += EmailTransferComplete;
                _emailTransferClient.StartTransfer(TransferType.SendAndReceiveEmails);
            }
            catch (Exception e)
            {
                Logger.Error(e);
                // No transfer runs to complete, so the handler is removed and the timer restarted
                // as its completion would.
                EmailTransferComplete(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handles the completion of an email transfer.
        /// </summary>
        private void EmailTransferComplete(object sender, EventArgs e)
        {
            // Unsubscribing and restarting share the lock with Stop, so a completion racing Stop
            // cannot restart the timer after Stop has run.
            try
            {
                lock (_syncLock)
                {
                    _emailTransferClient.TransferComplete -= EmailTransferComplete;
                    RestartTransferTimer();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Restarts the transfer timer.
        /// </summary>
        private void RestartTransferTimer()
        {
            // _timer is non-null here, since this method is reached only from the transfer timer's
            // own handler path.
            try
            {
                lock (_syncLock)
                {
                    if (!_isStopCalled)
                    {
                        _timer.Start();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        /// <summary>
        /// Initialises the mail server control host.
        /// </summary>
        /// <param name="emailTransferClient">The email transfer client.</param>
        private void InitialiseMailServerControlHost(IEmailTransferClient emailTransferClient)
        {
            try
            {
                var hostConfig = new NetTcpServiceHostConfig
                                 {
                                     IdleSessionTimeoutMinutes = 10,
                                     ServiceAddress = Configuration.MailServerControl.ServiceAddress,
                                     MaxConcurrentCalls = 100,
                                     MaxConcurrentInstances = 100,
                                     MaxConcurrentSessions = 100
                                 };

                // The instance provider receives the same transfer client Start created, so
                // control requests work with the client whose events this class handles.
                var instanceProvider = new MailServerControlInstanceProvider(emailTransferClient);
                _mailServerControlHost = new NetTcpServiceHost<MailServerControlService, IMailServerControl>(hostConfig, instanceProvider);
                _mailServerControlHost.StartService();
            }
            catch (Exception e)
            {
                Logger.Error(e);
            }
        }

        #endregion
    }
}
