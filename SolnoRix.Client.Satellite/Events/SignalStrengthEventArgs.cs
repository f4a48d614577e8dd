/*
 * Carries a signal-strength reading as an integer; the property stays settable after construction.
 */
using System;

namespace SolnoRix.Client.Satellite.Events
{ 
    public class SignalStrengthEventArgs : EventArgs
    {
        public int SignalStrength { get; set; }

        public SignalStrengthEventArgs(int signalStrength)
        {
            SignalStrength = signalStrength;
        }
    }

}
