using System;
using System.Threading;

namespace SolnoRix.Client.Satellite.Monitor
{
    /// <summary>
    /// Raises TimeOut once when UsefulWorkDone has not been called for the given number of
    /// seconds; Close stops it.
    /// </summary>
    public class ConnectionMonitor
    {
        private readonly int _timeoutMilliseconds;
        private Timer _timer;

        public event EventHandler TimeOut;

        public ConnectionMonitor(int timeoutSeconds)
        {
            _timeoutMilliseconds = timeoutSeconds * 1000;
            _timer = new Timer(state => TimeOut?.Invoke(this, EventArgs.Empty), null, _timeoutMilliseconds, Timeout.Infinite);
        }

        public void UsefulWorkDone()
        {
            _timer?.Change(_timeoutMilliseconds, Timeout.Infinite);
        }

        public void Close()
        {
            _timer?.Dispose();
            _timer = null;
        }
    }
}
