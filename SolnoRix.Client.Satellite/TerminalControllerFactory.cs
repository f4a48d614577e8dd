/*
 * Builds the terminal controller that matches the configured terminal type and passes each
 * implementation the configuration values it needs. The caller gets the controller through the
 * ITerminalController interface; the factory itself calls none of its lifecycle methods, so
 * Initialise and the rest are left to the caller.
 */
using SolnoRix.Client.Satellite.Configuration;
using System;
using System.Net;

// Terminal Implementations
using SolnoRix.Client.Satellite.Terminal.Automatic;
using SolnoRix.Client.Satellite.Terminal.DirectConnection;
using SolnoRix.Client.Satellite.Terminal.Inmarsat;
using SolnoRix.Client.Satellite.Terminal.Iridium;
using SolnoRix.Client.Satellite.Terminal.Ras;

namespace SolnoRix.Client.Satellite
{
    /// <summary>
    /// Terminal Controller provides access to satellite terminals via a common interface
    /// The interface is generic to keep the client software as generic (inclusive) as possible
    /// </summary> 
    public class TerminalControllerFactory
    {
        /// <summary>
        /// Gets the required terminal controller based on a number of configuration values.
        /// </summary>
        /// <param name="configuration"></param>
        /// <returns></returns>
        public ITerminalController GetTerminalController(ITerminalConfiguration configuration)
        {
            ITerminalController controller;
            // Each case reads only its own group of configuration values; a type with no case
            // throws instead of returning a controller.
            switch (configuration.SatelliteTerminalType)
            {
                case TerminalType.DirectConnection:
                    // The direct connection is built without any configuration values.
                    controller = new DirectConnection();
                    break;
                case TerminalType.InmarsatFleetBroadBand:
                    // The FleetBroadband address and port are combined into one IPEndPoint, whose
                    // constructor throws on a null address or a port outside 0 to 65535, and that
                    // exception leaves the factory.
                    controller = new FleetBroadband(new IPEndPoint(configuration.FleetBroadBandIpAddress, configuration.FleetBroadBandIpPort), configuration.FleetBroadBandAccessPointName,  configuration.FleetBroadBandQosRequested, configuration.FleetBroadBandQosMinimum, configuration.FleetBroadBandActivationCommandType);
                    break;
                case TerminalType.IridiumOpenPort:
                    // new Uri throws for a status page value that is null or not an absolute URI,
                    // and the exception leaves the factory. SendKeepAlives is then set by the
                    // object initializer, after the constructor has run.
                    controller = new OpenPort(
                        new Uri(configuration.IridiumOpenportStatusPage), 
                        configuration.IridiumOpenportPingIpAddress1, 
                        configuration.IridiumOpenportPingIpAddress2, 
                        configuration.IridiumOpenportPingRetries)
                    {
                        SendKeepAlives = true
                    };
                    break;
                case TerminalType.RasConnection:
                    // The nine RAS values are passed as they are, without checks here, so bad
                    // values only show up when Initialise builds the phone book entry and the
                    // dialer.
                    controller = new RasDialUpNetworking(
                        configuration.RasPhoneBookEntryName,
                        configuration.RasDeviceType,
                        configuration.RasDeviceName,
                        configuration.RasDialString,
                        configuration.RasUsername,
                        configuration.RasPassword,
                        configuration.RasDomain,
                        configuration.RasLogStatistics,
                        configuration.RasPhonebookEntryOverwrite
                        );
                    break;
                case TerminalType.AutomaticConnection:
                    // Gets the same keep-alive setting as the OpenPort case, which also extends
                    // AutomaticConnection.
                    controller = new AutomaticConnection(
                        configuration.AutomaticConnectionPingIpAddress1, 
                        configuration.AutomaticConnectionPingIpAddress2,
                        configuration.AutomaticConnectionPingRetries)
                    {
                        SendKeepAlives = true
                    };
                    break;
                default: 
                    // A configured type with no case above stops here with a general Exception
                    // instead of a null controller.
                    throw new Exception("Unknown satellite terminal type.");
            }
            return controller;
        }
    }
}
