/*
 * Carries a terminal exception to Exception event subscribers; the wrapped exception is read-only
 * once constructed.
 */
using System;

namespace SolnoRix.Client.Satellite.Events
{
    public class SatelliteExceptionEventArgs : EventArgs
    {
        private readonly Exception _exception;
        public SatelliteExceptionEventArgs(Exception exception)
        {
            _exception = exception;
        }
        
        public Exception Exception
        {
            get { return _exception; }
        }
    }
}
