/*
 * Declares the settings a satellite terminal connection needs: the terminal type, plus separate
 * groups for the FleetBroadBand, OpenPort, automatic and RAS connection kinds.
 * TerminalConfiguration implements it over a key-value store. Every member except the status page
 * can be both read and written.
 */
using System.Net;

namespace SolnoRix.Client.Satellite.Configuration
{
    public interface ITerminalConfiguration
    {
        #region General

        TerminalType SatelliteTerminalType { get; set; }

        #endregion

        #region Fleet BroadBand

        IPAddress FleetBroadBandIpAddress { get; set; }
        int FleetBroadBandIpPort { get; set; }
        string FleetBroadBandUsername { get; set; }
        string FleetBroadBandPassword { get; set; }
        string FleetBroadBandAccessPointName { get; set; }
        string FleetBroadBandQosRequested { get; set; }
        string FleetBroadBandQosMinimum { get; set; }
        PdpContextActivationCommandType FleetBroadBandActivationCommandType { get; set; }

        #endregion

        #region Iridium OpenPort

        /// <summary>
        /// Read-only because TerminalConfiguration builds it from IridiumOpenportIpAddress instead
        /// of storing it.
        /// </summary>
        string IridiumOpenportStatusPage { get; }
        IPAddress IridiumOpenportIpAddress { get; set; }
        /// <summary>
        /// Ping targets here are plain strings, unlike the IPAddress-typed terminal addresses, so
        /// no parsing or format check happens at this level.
        /// </summary>
        string IridiumOpenportPingIpAddress1 { get; set; }
        string IridiumOpenportPingIpAddress2 { get; set; }
        int IridiumOpenportPingRetries { get; set; }

        #endregion

        #region Automatic Connection

        string AutomaticConnectionPingIpAddress1 { get; set; }
        string AutomaticConnectionPingIpAddress2 { get; set; }
        int AutomaticConnectionPingRetries { get; set; }

        #endregion

        #region RAS Connection

        string RasPhoneBookEntryName { get; set; }
        bool RasPhonebookEntryOverwrite { get; set; }
        string RasDeviceName { get; set; }
        string RasDeviceType { get; set; }
        string RasDialString { get; set; }
        string RasUsername { get; set; }
        string RasDomain { get; set; }
        string RasPassword { get; set; }
        bool RasLogStatistics { get; set; }

        #endregion
    }
}
