using System;
using System.Threading;

namespace SolnoRix.Client.Satellite.Terminal.DirectConnection
{
    /// <summary>
    /// A direct internet connection: the link is always there, so each step only reports its state.
    /// </summary>
    public class DirectConnection : TerminalControllerBase
    {
        public override string TerminalName => "Direct Connection";

        public override void Initialise()
        {
            SatelliteConnectionStatus = TerminalConnectionStatus.Initialising;
            SatelliteConnectionStatus = TerminalConnectionStatus.Initialised;
        }

        public override void Connect()
        {
            SatelliteConnectionStatus = TerminalConnectionStatus.Connecting;
            // Reported from another thread, as a dialler would, so the caller is not held for the session.
            ThreadPool.QueueUserWorkItem(state => SatelliteConnectionStatus = TerminalConnectionStatus.Connected);
        }

        public override void Disconnect()
        {
            SatelliteConnectionStatus = TerminalConnectionStatus.Disconnecting;
            SatelliteConnectionStatus = TerminalConnectionStatus.Disconnected;
        }

        public override void Close()
        {
            SatelliteConnectionStatus = TerminalConnectionStatus.Closed;
        }
    }
}
