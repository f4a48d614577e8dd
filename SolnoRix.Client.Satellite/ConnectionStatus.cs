/*
 * Defines the states a satellite terminal connection can report, and the event payload pairing one
 * state with a free-text message.
 */
using System;

namespace SolnoRix.Client.Satellite
{
    public enum TerminalConnectionStatus
    {
        /// <summary>
        /// Zero is the default value of an unset enum field, so an unassigned status reads as
        /// Unknown.
        /// </summary>
        Unknown = 0,
        Initialising = 1,
        Initialised = 2,
        Connecting = 3,
        Connected = 4,
        Disconnecting = 5,
        Disconnected = 6,
        Closed = 7,
        Disposed = 8
    }
}

namespace SolnoRix.Client.Satellite.Events
{
    public class ConnectionStatusEventArgs : EventArgs
    {
        public TerminalConnectionStatus ConnectionStatus { get; set; }
        public string ConnectionStatusMessage { get; set; }

        public ConnectionStatusEventArgs(TerminalConnectionStatus connectionStatus,string statusMessage)
        {
            ConnectionStatusMessage = statusMessage;
            ConnectionStatus = connectionStatus;
        }
    }
}
