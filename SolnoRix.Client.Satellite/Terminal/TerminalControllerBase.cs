using System;

namespace SolnoRix.Client.Satellite.Terminal
{
    using NLog;
    using Events;

    public abstract class TerminalControllerBase : ITerminalController
    {
        #region fields

        /// <summary>
        /// Returns an "Instance State" value
        /// </summary>
        private TerminalConnectionStatus _satelliteConnectionStatus;

        /// <summary>
        /// Last known position
        /// </summary>
        private string _lastKnownPosition = string.Empty;

        /// <summary>
        /// The logger for the driver 
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #endregion

        /// <summary>
        /// Gets the name of the terminal.
        /// This is purely display information
        /// <value>
        /// The name of the terminal.
        /// </value>
        /// </summary>
        public abstract string TerminalName { get; }

        /// <summary>
        /// Satellites the connection status description.
        /// </summary>
        /// <value>
        /// The description of the connection status
        /// </value>
        public string SatelliteConnectionStatusDescription
        {
            get
            {
                string result;

                // Unknown and any undefined enum value give the same text, so the description
                // alone cannot tell them apart.
                switch (_satelliteConnectionStatus)
                {
                    case TerminalConnectionStatus.Unknown:
                        result = "Connection Status Unknown";
                        break;
                    case TerminalConnectionStatus.Initialising:
                        result = "Initialising";
                        break;
                    case TerminalConnectionStatus.Initialised:
                        result = "Initialised";
                        break;
                    case TerminalConnectionStatus.Connecting:
                        result = "Connecting";
                        break;
                    case TerminalConnectionStatus.Connected:
                        result = "Connected";
                        break;
                    case TerminalConnectionStatus.Disconnecting:
                        result = "Disconnecting";
                        break;
                    case TerminalConnectionStatus.Disconnected:
                        result = "Disconnected";
                        break;
                    case TerminalConnectionStatus.Closed:
                        result = "Closed";
                        break;
                    case TerminalConnectionStatus.Disposed:
                        result = "Disposed";
                        break;
                    default:
                        result = "Connection Status Unknown";
                        break;
                }

                return result;
            }
        }

        /// <summary>
        /// Called when exception.
        /// </summary>
        /// <param name="ex">The ex.</param>
        protected void OnException(Exception ex)
        {
            // The error is logged in finally, so it is recorded even when a subscriber's handler
            // throws. That handler's exception still goes on to the caller.
            try
            {
                Exception?.Invoke(this, new SatelliteExceptionEventArgs(ex));
            }
            finally
            {
                Logger.Error(ex);
            }
        }

        public TerminalConnectionStatus SatelliteConnectionStatus
        {
            get
            {
                return _satelliteConnectionStatus;
            }

            set
            {
                try
                {
                    var previousConnectionStatus = _satelliteConnectionStatus;

                    // The new value is stored before comparing and raising the event, so handlers
                    // already see the new status when they read SatelliteConnectionStatus.
                    _satelliteConnectionStatus = value;

                    // Setting the same status again raises no event. Only real transitions reach
                    // subscribers.
                    if (_satelliteConnectionStatus !=  previousConnectionStatus)
                    {
                        var statusDescription = SatelliteConnectionStatusDescription;
                        // Raise the event
                        OnConnectionStatus(_satelliteConnectionStatus, statusDescription);
                    }
                }
                catch (Exception ex)
                {
                    // Exception so show the generic exception
                    OnException(ex);
                }
            }
        }

        /// <summary>
        /// Called when connection status.
        /// </summary>
        /// <param name="connectionStatus">The connection status.</param>
        /// <param name="message">The message.</param>
        private void OnConnectionStatus(TerminalConnectionStatus connectionStatus, string message)
        {
            // Raise event
            ConnectionStatus?.Invoke(this, new ConnectionStatusEventArgs(connectionStatus, message));
        }

        /// <summary>
        /// Called when signal strength.
        /// </summary>
        /// <param name="signalStrength">The signal strength.</param>
        protected void OnSignalStrength(int signalStrength)
        {
            // Raise Event
            SignalStrength?.Invoke(this, new SignalStrengthEventArgs(signalStrength));
        }

        /// <summary>
        /// Called when update position.
        /// </summary>
        /// <param name="latitude">The latitude.</param>
        /// <param name="longitude">The longitude.</param>
        /// <param name="fixType">Type of the fix.</param>
        /// <param name="fixDateTime">The fix date time.</param>
        protected void OnPositioning(double latitude, double longitude, string fixType, DateTime fixDateTime)
        {
            var e = new PositioningEventArgs(latitude, longitude, fixType, fixDateTime);
            // The formatted position is cached before the event fires, so handlers reading
            // LastKnownPosition get this fix.
            _lastKnownPosition = e.Position;
            // Raise event
            Positioning?.Invoke(this, e);
        }

        /// <summary>
        /// Gets the last known position.
        /// </summary>
        /// <value>
        /// The last known position.
        /// </value>
        public string LastKnownPosition => _lastKnownPosition;

        #region Events
        public event ConnectionStatusEventHandler ConnectionStatus;
        public event SignalStrengthEventHandler SignalStrength;
        public event PositionEventHandler Positioning;
        public event SatelliteExceptionEventHandler Exception;
        #endregion

        #region ITerminalController Implementation

        public abstract void Initialise();
        public abstract void Close();
        public abstract void Connect();
        public abstract void Disconnect();

        // Default: can be overridden
        public virtual bool SupportsPositioning => false;

        // Default: can be overridden
        public virtual bool SupportsSignalStrength => false;

        // Default: can be overridden
        public virtual bool SendKeepAlives
        {
            get
            {
                return false;
            }
            // This is a no-op by default, so terminals that do not override it silently ignore the
            // value and always report false.
            set
            {
            }
        }

        #endregion
    }
}
