/*
 * Defines the contract for a satellite terminal driver: lifecycle calls, a settable connection
 * status, and events for status, signal strength, position and exceptions.
 */
using System;
using SolnoRix.Client.Satellite.Configuration;
using SolnoRix.Client.Satellite.Events;

namespace SolnoRix.Client.Satellite
{
    public interface ITerminalController
    {
        string TerminalName { get; }
        /// <summary>
        /// The setter is on the interface, so callers as well as the implementation can change the
        /// reported status.
        /// </summary>
        TerminalConnectionStatus SatelliteConnectionStatus { get; set; }
        string SatelliteConnectionStatusDescription { get; }

        void Initialise();
        void Close();
        void Connect();
        void Disconnect();

        event ConnectionStatusEventHandler ConnectionStatus;
        event SignalStrengthEventHandler SignalStrength;
        event PositionEventHandler Positioning;
        event SatelliteExceptionEventHandler Exception;

        bool SupportsPositioning { get; }
        bool SupportsSignalStrength { get; }
        bool SendKeepAlives { get; set; }
    }
}
