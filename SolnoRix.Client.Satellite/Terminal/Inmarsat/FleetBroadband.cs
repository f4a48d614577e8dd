using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using NLog;
using SolnoRix.Client.Satellite.Configuration;

namespace SolnoRix.Client.Satellite.Terminal.Inmarsat
{
    /// <summary>
    /// An Inmarsat FleetBroadband terminal driven by AT commands over TCP: Connect defines the PDP
    /// context with the access point name, sets the requested and minimum QoS and activates the
    /// context; Disconnect deactivates it. An ERROR reply or no reply is an exception.
    /// </summary>
    public class FleetBroadband : TerminalControllerBase
    {
        private const int ReplyTimeoutMilliseconds = 10000;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly IPEndPoint _terminalEndPoint;
        private readonly string _accessPointName;
        private readonly string _qosRequested;
        private readonly string _qosMinimum;
        private readonly PdpContextActivationCommandType _activationCommandType;
        private TcpClient _client;
        private StreamReader _reader;

        public FleetBroadband(IPEndPoint terminalEndPoint, string accessPointName, string qosRequested, string qosMinimum, PdpContextActivationCommandType activationCommandType)
        {
            _terminalEndPoint = terminalEndPoint;
            _accessPointName = accessPointName;
            _qosRequested = qosRequested;
            _qosMinimum = qosMinimum;
            _activationCommandType = activationCommandType;
        }

        public override string TerminalName => $"Inmarsat FleetBroadband: {_terminalEndPoint}";

        public override void Initialise()
        {
            SatelliteConnectionStatus = TerminalConnectionStatus.Initialising;
            SatelliteConnectionStatus = TerminalConnectionStatus.Initialised;
        }

        public override void Connect()
        {
            SatelliteConnectionStatus = TerminalConnectionStatus.Connecting;
            // Connected is set only after all four commands got OK. The first failure skips the
            // rest and goes to OnException.
            ThreadPool.QueueUserWorkItem(state =>
            {
                try
                {
                    // Every command names PDP context 1. It is defined first, then its QoS is set,
                    // and only then is it activated.
                    SendCommand($"AT+CGDCONT=1,\"IP\",\"{_accessPointName}\"");
                    SendCommand($"AT+CGEQREQ=1,{_qosRequested}");
                    SendCommand($"AT+CGEQMIN=1,{_qosMinimum}");
                    // AtCgAct activates with AT+CGACT; any other choice sends AT_IAPPPCONNECT.
                    SendCommand(_activationCommandType == PdpContextActivationCommandType.AtCgAct ? "AT+CGACT=1,1" : "AT_IAPPPCONNECT=1");
                    SatelliteConnectionStatus = TerminalConnectionStatus.Connected;
                }
                catch (Exception ex)
                {
                    OnException(ex);
                }
            });
        }

        public override void Disconnect()
        {
            try
            {
                SatelliteConnectionStatus = TerminalConnectionStatus.Disconnecting;
                // This deactivates context 1 whichever command activated it.
                SendCommand("AT+CGACT=0,1");
                SatelliteConnectionStatus = TerminalConnectionStatus.Disconnected;
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
        }

        public override void Close()
        {
            // The next command opens a new TCP connection and reader.
            _client?.Close();
            _client = null;
            SatelliteConnectionStatus = TerminalConnectionStatus.Closed;
        }

        /// <summary>
        /// Sends one command and reads reply lines until OK; ERROR, a closed connection or no
        /// reply in time throws.
        /// </summary>
        private void SendCommand(string command)
        {
            // The lock keeps commands from Connect's pool thread and from Disconnect from
            // interleaving on the one connection.
            lock (_terminalEndPoint)
            {
                // The first command opens the connection, and later commands reuse it.
                if (_client == null)
                {
                    _client = new TcpClient();
                    _client.Connect(_terminalEndPoint);
                    // A read waiting longer than 10 s throws an IOException, which is reported as
                    // no reply.
                    _client.ReceiveTimeout = ReplyTimeoutMilliseconds;
                    _reader = new StreamReader(_client.GetStream(), Encoding.ASCII);
                }
                Logger.Info("FleetBroadband command: {0}", command);
                // Each command ends with a carriage return.
                var bytes = Encoding.ASCII.GetBytes(command + "\r");
                _client.GetStream().Write(bytes, 0, bytes.Length);
                string line;
                try
                {
                    // Lines other than OK or ERROR replies are skipped, such as an echoed command
                    // or information lines.
                    while ((line = _reader.ReadLine()) != null)
                    {
                        line = line.Trim();
                        if (line == "OK")
                        {
                            return;
                        }
                        if (line.EndsWith("ERROR"))
                        {
                            throw new Exception($"FleetBroadband terminal replied {line} to: {command}");
                        }
                    }
                }
                catch (IOException ex)
                {
                    throw new Exception($"No reply from the FleetBroadband terminal to: {command}", ex);
                }
                // ReadLine returned null: the stream ended before OK.
                throw new Exception($"The FleetBroadband terminal closed the connection after: {command}");
            }
        }
    }
}
