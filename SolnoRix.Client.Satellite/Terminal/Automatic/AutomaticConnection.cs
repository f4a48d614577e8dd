using System;
using System.Net.NetworkInformation;
using System.Threading;
using NLog;

namespace SolnoRix.Client.Satellite.Terminal.Automatic
{
    /// <summary>
    /// A link that the terminal brings up by itself: it counts as up once one of the two ping
    /// addresses answers within the retries. While connected, keep-alive pings keep it in use.
    /// </summary>
    public class AutomaticConnection : TerminalControllerBase
    {
        private const int PingTimeoutMilliseconds = 5000;
        private const int KeepAliveMilliseconds = 30000;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly string _pingAddress1;
        private readonly string _pingAddress2;
        private readonly int _pingRetries;
        private Timer _keepAliveTimer;

        public AutomaticConnection(string pingAddress1, string pingAddress2, int pingRetries)
        {
            _pingAddress1 = pingAddress1;
            _pingAddress2 = pingAddress2;
            _pingRetries = pingRetries;
        }

        public override string TerminalName => "Automatic Connection";

        public override bool SendKeepAlives { get; set; }

        public override void Initialise()
        {
            SatelliteConnectionStatus = TerminalConnectionStatus.Initialising;
            SatelliteConnectionStatus = TerminalConnectionStatus.Initialised;
        }

        public override void Connect()
        {
            SatelliteConnectionStatus = TerminalConnectionStatus.Connecting;
            // Connect returns at once. The pings run on a pool thread, and the outcome arrives
            // later as the Connected status or through OnException.
            ThreadPool.QueueUserWorkItem(state => WaitForLink());
        }

        public override void Disconnect()
        {
            SatelliteConnectionStatus = TerminalConnectionStatus.Disconnecting;
            StopKeepAlives();
            SatelliteConnectionStatus = TerminalConnectionStatus.Disconnected;
        }

        public override void Close()
        {
            StopKeepAlives();
            SatelliteConnectionStatus = TerminalConnectionStatus.Closed;
        }

        private void WaitForLink()
        {
            try
            {
                // A retry count below 1 still gives one attempt. Each attempt can take up to two 5
                // s timeouts, so 3 retries with no reply take up to 30 s.
                for (var attempt = 1; attempt <= Math.Max(1, _pingRetries); attempt++)
                {
                    // Address 2 is pinged only when address 1 gets no reply.
                    if (PingAnswers(_pingAddress1) || PingAnswers(_pingAddress2))
                    {
                        if (SendKeepAlives)
                        {
                            // Keep-alives ping only address 1, first after 30 s and then every 30
                            // s. Their replies never change the status.
                            _keepAliveTimer = new Timer(state => PingAnswers(_pingAddress1), null, KeepAliveMilliseconds, KeepAliveMilliseconds);
                        }
                        SatelliteConnectionStatus = TerminalConnectionStatus.Connected;
                        return;
                    }
                }
                OnException(new Exception($"No ping reply from {_pingAddress1} or {_pingAddress2} after {_pingRetries} tries"));
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
        }

        private static bool PingAnswers(string address)
        {
            // A null or empty address counts as no reply, so address 2 may be left blank.
            if (string.IsNullOrEmpty(address))
            {
                return false;
            }
            try
            {
                using (var ping = new Ping())
                {
                    return ping.Send(address, PingTimeoutMilliseconds).Status == IPStatus.Success;
                }
            }
            catch (Exception ex)
            {
                // A ping that throws is logged and counts as no reply, so the other address and
                // later attempts still run.
                Logger.Warn(ex, "Ping to {0} failed", address);
                return false;
            }
        }

        private void StopKeepAlives()
        {
            // This does nothing when no timer was started, so both Disconnect and Close may call
            // it.
            _keepAliveTimer?.Dispose();
            _keepAliveTimer = null;
        }
    }
}
