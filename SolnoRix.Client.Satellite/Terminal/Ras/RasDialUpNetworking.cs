/*
 * Drives a Windows dial-up (RAS) connection through the DotRas library. Initialise creates or
 * reuses a phone book entry and builds a RasDialer bound to it. Connect starts an asynchronous
 * dial; progress arrives through RasDialerStateChanged and the outcome through
 * RasDialerDialCompleted, which stores the live RasConnection and sets the status to Connected.
 * Disconnect and Close both go through DropCurrentPhoneCall, which cancels a pending dial and
 * hangs up an active call. A lock and the _dialing flag keep the dialing state consistent between
 * the caller's thread and the dialer's completion callback.
 */
using System;
using System.Net;
using DotRas;
using NLog;

namespace SolnoRix.Client.Satellite.Terminal.Ras
{
    public class RasDialUpNetworking : TerminalControllerBase
    {
        /// <summary>
        /// Created in InitialiseRasDialer and set to null by Close; Connect needs it to exist.
        /// </summary>
        private RasDialer _rasDialer;

        /// <summary>
        /// Set only when a dial completes successfully and a matching active connection is found,
        /// and cleared after every DropCurrentPhoneCall; it is the handle used to hang up and to
        /// read statistics.
        /// </summary>
        private RasConnection _rasConnection;

        private readonly string _phoneBookEntryName;
        private readonly string _deviceType;
        private readonly string _deviceName;
        private readonly string _dialString;
        private readonly string _username;
        private readonly string _password;
        private readonly string _domain;
        /// <summary>
        /// When true, link statistics are logged just before each hang-up.
        /// </summary>
        private readonly bool _logRasStatistics;
        /// <summary>
        /// When true, an existing phone book entry with the same name is replaced; otherwise it is
        /// reused unchanged.
        /// </summary>
        private readonly bool _overwritePhonebookEntry;
        /// <summary>
        /// True from just before DialAsync until the dial completes or is cancelled; read and
        /// written only under _syncLock.
        /// </summary>
        private bool _dialing;
        private readonly object _syncLock = new object();

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public RasDialUpNetworking(string phoneBookEntryName, string deviceType, string deviceName, string dialString, string username, string password, string domain, 
            bool logRasStatistics, bool overwritePhonebookEntry)
        {
            _phoneBookEntryName = phoneBookEntryName;
            _deviceType = deviceType;
            _deviceName = deviceName;
            _dialString = dialString;
            _username = username;
            _password = password;
            _domain = domain;
            _logRasStatistics = logRasStatistics;
            _overwritePhonebookEntry = overwritePhonebookEntry;
        }

        #region ITerminalController Implementation

        public override string TerminalName => $"RAS: {_deviceName} {_dialString}";

        public override void Initialise()
        {
            try
            {
                SatelliteConnectionStatus = TerminalConnectionStatus.Initialising;

                // The entry is created before the dialer, which is then bound to it by name. Both
                // helpers catch and report their own exceptions, so the status still moves to
                // Initialised after a failure in either one.
                CreatePhonebookEntry(_phoneBookEntryName, _deviceType, _deviceName, _dialString, _overwritePhonebookEntry);
                InitialiseRasDialer(_phoneBookEntryName, _dialString, _username, _password, _domain);
                SatelliteConnectionStatus = TerminalConnectionStatus.Initialised;
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
        }

        public override void Close()
        {
            // Unlike Disconnect, failures here are only logged, not raised through the Exception
            // event, and the status ends as Closed in every case.
            try
            {
                Logger.Info("Closing RAS controller");
                // The call is dropped while the dialer still exists, so a pending dial can still
                // be cancelled through it.
                DropCurrentPhoneCall();
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            try
            {
                if (_rasDialer != null)
                {
                    // Handlers are detached before disposal so that later dialer events no longer
                    // call into this controller.
                    _rasDialer.DialCompleted -= RasDialerDialCompleted;
                    _rasDialer.StateChanged -= RasDialerStateChanged;
                    _rasDialer.Dispose();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                // Cleared even if disposal throws, so a later Connect is reported through
                // OnException instead of using a disposed dialer.
                _rasDialer = null;
            }

            SatelliteConnectionStatus = TerminalConnectionStatus.Closed;
        }

        public override void Connect()
        {
            try
            {
                Logger.Info("Connecting {0}", TerminalName);
                SatelliteConnectionStatus = TerminalConnectionStatus.Connecting;

                // Lock access to the dialer
                lock (_syncLock)
                {
                    // The flag is set inside the same lock as DialAsync, so DropCurrentPhoneCall
                    // on another thread sees either no dial or a dial it can cancel.
                    _dialing = true;

                    // Start asynchronous dialing.
                    _rasDialer.DialAsync();
                }
            }
            catch (Exception ex)
            {
                // This includes calling Connect when Initialise has not created the dialer or
                // Close has already cleared it.
                OnException(ex);
            }
        }

        public override void Disconnect()
        {
            try
            {
                Logger.Info("Disconnecting {0}", TerminalName);
                SatelliteConnectionStatus = TerminalConnectionStatus.Disconnecting;
                DropCurrentPhoneCall();
                // DropCurrentPhoneCall catches and logs its own errors, so Disconnected is set
                // even when the hang-up fails.
                SatelliteConnectionStatus = TerminalConnectionStatus.Disconnected;
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
        }
        #endregion

        #region RAS State Events

        /// <summary>
        /// This gets called any time a new message is available
        /// from RAS.  You can use the status to see where the
        /// connection is at.  Typically you can ignore the state
        /// and process messages when there are no error codes. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RasDialerStateChanged(object sender, StateChangedEventArgs e)
        {
            try
            {
                Logger.Info("RAS Status: {0}", e.State);

                // Check to see if this message indicates an error.
                if (e.ErrorCode != 0)
                {
                    // A non-zero code is raised through the Exception event but does not change
                    // the connection status here.
                    var error = $"RAS Error: {e.ErrorCode} {e.ErrorMessage}";
                    Logger.Warn(error);
                    OnException(new Exception(error));
                }
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
        }

        /// <summary>
        /// This gets called when the connection operation has completed.
        /// This is the terminal event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RasDialerDialCompleted(object sender, DialCompletedEventArgs e)
        {
            try
            {
                // Lock access to the dialer
                lock (_syncLock)
                {
                    // Cleared first, under the lock, so that DropCurrentPhoneCall no longer tries
                    // to cancel a dial that has already ended.
                    _dialing = false;
                }

                // Outcomes are checked in the order cancelled, timed out, error, connected; the
                // first three are raised through the Exception event and do not change the status.
                if (e.Cancelled)
                {
                    OnException(new Exception("RAS connection attempt cancelled"));
                }
                else if (e.TimedOut)
                {
                    OnException(new Exception("RAS connection attempt timed out"));
                }
                else if (e.Error != null)
                {
                    OnException(e.Error);
                }
                else if (e.Connected == true)
                {
                    // The connection was successful, get a reference to the actual connection
                    foreach (RasConnection activeConnection in RasConnection.GetActiveConnections())
                    {
                        // The matching active connection is found by entry name and phone book
                        // path, the two values the dialer was configured with.
                        if (activeConnection.EntryName == _rasDialer.EntryName && activeConnection.PhoneBookPath == _rasDialer.PhoneBookPath)
                        {
                            _rasConnection = activeConnection;
                            break;
                        }
                    }
                    // Connected is set even if no active connection matched, in which case
                    // _rasConnection keeps its previous value.
                    SatelliteConnectionStatus = TerminalConnectionStatus.Connected;
                }
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
        }
        #endregion

        #region RAS Connectivity

        /// <summary>
        /// Create the required ras phonebook entry
        /// </summary>
        /// <param name="phoneBookEntryName"></param>
        /// <param name="deviceType"></param>
        /// <param name="deviceName"></param>
        /// <param name="dialString"></param>
        /// <param name="overwritePhonebookEntry"></param>
        private void CreatePhonebookEntry(string phoneBookEntryName, string deviceType, string deviceName, string dialString, bool overwritePhonebookEntry)
        {
            try
            {
                // Starts true and is cleared only when the entry already exists and overwriting is
                // off.
                var createEntry = true;
                using (var phoneBook = new RasPhoneBook())
                {
                    phoneBook.Open();

                    if (phoneBook.Entries.Contains(phoneBookEntryName))
                    {
                        if (overwritePhonebookEntry)
                        {
                            // Removing the entry and adding it again makes it match the current
                            // settings; without overwrite, an existing entry keeps the settings it
                            // already has.
                            phoneBook.Entries.Remove(phoneBookEntryName);
                        }
                        else
                        {
                            createEntry = false;
                        }
                    }

                    if (createEntry)
                    {
                        Logger.Info("Creating phone book entry: {0}", phoneBookEntryName);

                        // Looks up the dialing device by the configured name and type; the new
                        // entry is tied to that device and dials the given string.
                        var dotRasDevice = RasDevice.GetDeviceByName(deviceName, deviceType);
                        var newEntry = RasEntry.CreateDialUpEntry(phoneBookEntryName, dialString, dotRasDevice);

                        // Set additional options
                        newEntry.NetworkProtocols = RasNetworkProtocols.IP;
                        // The entry carries only IP over PPP, with no encryption, and disconnects
                        // after 60 idle seconds.
                        newEntry.EncryptionType = RasEncryptionType.None;
                        newEntry.FramingProtocol = RasFramingProtocol.Ppp;
                        newEntry.IdleDisconnectSeconds = 60;

                        // Turns on IP header and software compression, routes default traffic
                        // through the remote network's gateway, and shows modem lights.
                        newEntry.Options = (RasEntryOptions.IPHeaderCompression |
                        RasEntryOptions.RemoteDefaultGateway |
                        RasEntryOptions.ModemLights |
                        RasEntryOptions.SoftwareCompression);

                        // Marks the entry as an Internet connection, turns off multilink
                        // negotiation and NetBIOS over IP, and keeps file and printer sharing and
                        // the Microsoft networks client off this link.
                        newEntry.ExtendedOptions = RasEntryExtendedOptions.SecureFileAndPrint |
                                                    RasEntryExtendedOptions.SecureClientForMSNet |
                                                    RasEntryExtendedOptions.DoNotNegotiateMultilink |
                                                    RasEntryExtendedOptions.Internet |
                                                    RasEntryExtendedOptions.DisableNbtOverIP;

                        // A redial count of 0 means RAS does not retry a failed dial on its own.
                        newEntry.RedialCount = 0;
                        newEntry.RedialPause = 1;

                        // A duplicate name cannot reach this point, because an existing entry was
                        // either removed above or creation was skipped.
                        phoneBook.Entries.Add(newEntry);
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are raised through the Exception event, not rethrown, so Initialise
                // goes on to set up the dialer.
                OnException(ex);
            }
        }

        /// <summary>
        /// Initialise the Ras Dialer
        /// </summary>
        /// <param name="phoneBookEntryName"></param>
        /// <param name="dialString"></param>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="domain"></param>
        private void InitialiseRasDialer(string phoneBookEntryName, string dialString, string userName, string password, string domain)
        {
            // Each call replaces _rasDialer with a new dialer that reads the entry from the
            // all-users phone book path.
            try
            {
                // Create an instance of RasDialer
                _rasDialer = new RasDialer();

                // Set the path for our phone book
                _rasDialer.PhoneBookPath = RasPhoneBook.GetPhoneBookPath(RasPhoneBookType.AllUsers);

                // Set the location of the phone book to read entry details from
                _rasDialer.EntryName = phoneBookEntryName;

                // Set the credentials the user supplied
                _rasDialer.Credentials = new NetworkCredential(userName, password, domain);

                // Use this phone number not the one in the phone book entry
                _rasDialer.PhoneNumber = dialString;
                
                // Register to events
                _rasDialer.DialCompleted += RasDialerDialCompleted;
                // Close detaches these two handlers before it disposes the dialer.
                _rasDialer.StateChanged += RasDialerStateChanged;
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
        }

        /// <summary>
        /// Drop the current phone call
        /// </summary>
        private void DropCurrentPhoneCall()
        {
            try
            {
                lock (_syncLock)
                {
                    // Cancelling is attempted only while a dial is in progress, and the flag is
                    // cleared under the lock before the cancel is issued.
                    if (_dialing && _rasDialer != null)
                    {
                        _dialing = false;
                        _rasDialer.DialAsyncCancel();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            // The hang-up has its own try block, so a failed cancel does not prevent it.
            try
            {
                // Only hang up if connection exists and is not cancelled.
                if (_rasConnection != null && _rasConnection.GetConnectionStatus().ConnectionState != RasConnectionState.Disconnected)
                {
                    // Statistics are read before HangUp, while the connection handle is still
                    // open.
                    if (_logRasStatistics)
                    {
                        LogRasConnectionStatistics();
                    }
                    _rasConnection.HangUp();
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
            finally
            {
                // Cleared in every case, so there is nothing to hang up until another dial
                // completes successfully.
                _rasConnection = null;
            }
        }

        /// <summary>
        /// Logs byte, frame and error counters. It skips the read when the handle is invalid or
        /// closed, and any error is only logged.
        /// </summary>
        private void LogRasConnectionStatistics()
        {
            try
            {
                // Get the current connection statistics.
                if (_rasConnection != null && 
                    !_rasConnection.Handle.IsInvalid && !_rasConnection.Handle.IsClosed)
                {
                    RasLinkStatistics statistics = _rasConnection.GetConnectionStatistics();
                    if (statistics != null)
                    {
                        Logger.Info("RAS Data Counts - Sent: {0}B  Received: {1}B",
                            statistics.BytesTransmitted, statistics.BytesReceived);
                        Logger.Info("RAS Frame Counts - Sent: {0}  Received: {1}",
                            statistics.FramesTransmitted, statistics.FramesReceived);
                        Logger.Info("RAS Error Counts - Alignment: {0} Buffer Overrun: {1} Crc: {2} Framing: {3} " +
                            "Hardware Overrun: {4} Timeout: {5}",
                            statistics.AlignmentError, statistics.BufferOverrunError, statistics.CrcError,
                            statistics.FramingError, statistics.HardwareOverrunError, statistics.TimeoutError);
                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

        }

        #endregion
    }
}
