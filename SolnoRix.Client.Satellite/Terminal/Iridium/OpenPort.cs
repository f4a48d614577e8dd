/*
 * Polls an Iridium OpenPort terminal's HTML status page on a 20 second one-shot timer and turns
 * what it finds into position, signal strength and disconnection events. Initialise creates and
 * starts the timer. Each Elapsed callback calls RefreshTerminalStatus, which downloads the page
 * and hands a line reader to ParseStatusPage, then restarts the timer. ParseStatusPage tests each
 * line against four patterns and keeps the latitude and longitude text it captures; once the whole
 * page is read, it converts that text with ParseDegreesDecimalMinutes. Close disposes the timer
 * and then runs the inherited Close.
 */
using SolnoRix.Client.Satellite.Terminal.Automatic;
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Timers;
using NLog;

namespace SolnoRix.Client.Satellite.Terminal.Iridium
{
    /// <summary>
    /// Passes the two ping addresses and the retry count to AutomaticConnection and adds
    /// status-page polling on top of it.
    /// </summary>
    public class OpenPort : AutomaticConnection
    {
        /// <summary>
        /// Null before Initialise and after Close; the Elapsed handler restarts it through a null
        /// check, so a timer that Close has cleared is not started again.
        /// </summary>
        private System.Timers.Timer _statusTimer;

        private readonly Uri _statusPageUri;
        /// <summary>
        /// Matches text such as &lt;p&gt;Latitude: -33:52.123&lt;/p&gt;, case-insensitively: an
        /// optional minus, exactly two degree digits, then minutes written as two digits, a point
        /// and three decimals.
        /// </summary>
        private readonly Regex _latitudeRegex = new Regex("<p>Latitude: (?<lat_degrees>-?\\d\\d):(?<lat_minutes>\\d\\d\\.\\d\\d\\d)</p>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Same shape as the latitude pattern but allows two or three degree digits, so both
        /// -151:12.500 and 08:05.250 match.
        /// </summary>
        private readonly Regex _longitudeRegex = new Regex("<p>Longitude: (?<long_degrees>-?\\d\\d\\d?):(?<long_minutes>\\d\\d\\.\\d\\d\\d)</p>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Only the literal values 1 or 0 are captured; any other value leaves the line unmatched.
        /// </summary>
        private readonly Regex _connectionStatusRegex = new Regex("<p>Connected: (?<connected>1|0)</p>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Captures one or two digits, so values run from 0 to 99; unlike the other three patterns,
        /// this one is case-sensitive.
        /// </summary>
        private readonly Regex _signalStrengthRegex = new Regex("<p>Signal strength: (?<signal>\\d?\\d)</p>");

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public OpenPort(Uri statusPageUri, string pingAddress1, string pingAddress2, int pingRetries)
            : base(pingAddress1, pingAddress2, pingRetries)
        {
            // Any exception here is raised through the inherited OnException rather than escaping
            // the constructor.
            try
            {
                _statusPageUri = statusPageUri;
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
        }

        /// <summary>
        /// Refresh the satellite terminal status
        /// </summary>
        public void RefreshTerminalStatus()
        {
            // Get the response from the web page
            var request = WebRequest.Create(_statusPageUri);
            // GetResponse throws on network failures and on HTTP error statuses; the exception
            // propagates to StatusTimerElapsed, which logs it as a warning.
            using (var response = request.GetResponse())
            {
                // Parse the results
                using (var responseStream = response.GetResponseStream())
                {
                    // A null stream ends the refresh without raising any event.
                    if (responseStream == null) return;
                    using (var reader = new StreamReader(responseStream))
                    {
                        // Disposing the reader also disposes the stream it wraps.
                        ParseStatusPage(reader);
                    }
                }
            }
        }

        /// <summary>
        /// Parse the iridium status page
        /// </summary>
        /// <param name="reader"></param>
        private void ParseStatusPage(System.IO.StreamReader reader)
        {
            String line;
            // The four parts are kept as captured text until the page is fully read; if a pattern
            // matches more than once, the last match wins.
            var latitudeDegrees = string.Empty;
            var longitudeDegrees = string.Empty;
            var latitudeMinutes = string.Empty;
            var longitudeMinutes = string.Empty;
            // Each line is tried against the latitude, longitude, connection and signal patterns
            // in that order, and the first match ends the checks for that line.
            while ((line = reader.ReadLine()) != null)
            {
                // Check latitude
                var latitudeMatch = _latitudeRegex.Match(line);
                if (latitudeMatch.Success)
                {
                    latitudeDegrees = latitudeMatch.Groups["lat_degrees"].Value;
                    latitudeMinutes = latitudeMatch.Groups["lat_minutes"].Value;
                }
                else
                {
                    // Check longitude
                    var longitudeMatch = _longitudeRegex.Match(line);
                    if (longitudeMatch.Success)
                    {
                        longitudeDegrees = longitudeMatch.Groups["long_degrees"].Value;
                        longitudeMinutes = longitudeMatch.Groups["long_minutes"].Value;
                    }
                    else
                    {
                        // Check Connection Status
                        var connectionStatusMatch = _connectionStatusRegex.Match(line);
                        if (connectionStatusMatch.Success)
                        {
                            // Only a 0 changes the status, setting it to Disconnected; a 1 leaves
                            // the current status alone. The setter raises ConnectionStatus only
                            // when the value actually changes.
                            if (!connectionStatusMatch.Groups["connected"].Value.Equals("1"))
                            {
                                // Disconnected
                                SatelliteConnectionStatus = TerminalConnectionStatus.Disconnected;
                            }
                        }
                        else
                        {
                            // Check Signal Strength
                            var signalStrengthMatch = _signalStrengthRegex.Match(line);
                            int signalStrengthValue;
                            // Lines that match none of the four patterns fall through here and are
                            // ignored.
                            if (signalStrengthMatch.Success &&
                                int.TryParse(signalStrengthMatch.Groups["signal"].Value, out signalStrengthValue))
                            {
                                // The raw value is bucketed into a percentage: above 15 gives 100,
                                // 12 to 15 gives 80, 8 to 11 gives 60, 4 to 7 gives 40, 1 to 3
                                // gives 20, and 0 gives 0. For example, a reading of 13 raises
                                // SignalStrength with 80, once for each matching line.
                                if (signalStrengthValue > 15)
                                {
                                    // 100% signal strength
                                    OnSignalStrength(100);
                                }
                                else if (signalStrengthValue >= 12 && signalStrengthValue <= 15)
                                {
                                    // 80% signal strength
                                    OnSignalStrength(80);
                                }
                                else if (signalStrengthValue >= 8 && signalStrengthValue <= 11)
                                {
                                    // 60% signal strength
                                    OnSignalStrength(60);
                                }
                                else if (signalStrengthValue >= 4 && signalStrengthValue <= 7)
                                {
                                    // 40% signal strength
                                    OnSignalStrength(40);
                                }
                                else if (signalStrengthValue >= 1 && signalStrengthValue <= 3)
                                {
                                    // 20% signal strength
                                    OnSignalStrength(20);
                                }
                                else
                                {
                                    // 0% signal strength
                                    OnSignalStrength(0);
                                }
                            }
                        }
                    }
                }
            }

            // If we have a position update the UI
            if (latitudeDegrees.Length > 0 && 
                latitudeMinutes.Length > 0 && 
                longitudeDegrees.Length > 0 && 
                longitudeMinutes.Length > 0)
            {
                // A position is raised only when all four parts were captured; a page with a
                // latitude but no longitude, for example, raises no Positioning event.
                var latitude = ParseDegreesDecimalMinutes(latitudeDegrees, latitudeMinutes);
                var longitude = ParseDegreesDecimalMinutes(longitudeDegrees, longitudeMinutes);
                // The fix type is always reported as 3D, stamped with the local time of parsing;
                // OnPositioning also stores the position as LastKnownPosition.
                OnPositioning(latitude, longitude, "3D", DateTime.Now);
            }
        }

        /// <summary>
        /// Parse the string values into double
        /// </summary>
        /// <param name="degrees"></param>
        /// <param name="decimalMinutes"></param>
        /// <returns></returns>
        private double ParseDegreesDecimalMinutes(string degrees, string decimalMinutes)
        {
            // If either value fails to parse, the exception is swallowed and the method returns 0.
            try
            {
                // Do the conversion
                var wholeDegrees = int.Parse(degrees);
                // Minutes are parsed with the invariant culture, so the point is read as the
                // decimal separator whatever the machine's locale.
                var minutes = double.Parse(decimalMinutes, CultureInfo.InvariantCulture);

                // The sign comes from the text rather than the parsed integer so that -00 keeps
                // it: -00 with 30.000 gives -0.5, and -33 with 52.123 gives 33 + 0.8687, returned
                // as -33.8687.
                var value = Math.Abs(wholeDegrees) + (minutes / 60);
                return degrees.StartsWith("-") ? -value : value;
            }
            catch
            {
                // Do nothing else
            }
            return 0;
        }

        /// <summary>
        /// Status timer elapsed... get the new status
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void StatusTimerElapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                // The timer has no synchronizing object, so this runs on a thread pool thread and
                // the events it raises arrive off any UI thread.
                RefreshTerminalStatus();
            }
            catch (Exception ex)
            {
                // A failed request is only logged as a warning, not raised through the Exception
                // event, and polling goes on.
                Logger.Warn(ex, "Could not get status update from Iridium OpenPort terminal.");
            }
            finally
            {
                // AutoReset is off, so the timer is restarted after every request, failed or not,
                // until Close disposes it.
                _statusTimer?.Start();
            }
        }

        #region ITerminalController Implementation

        public override string TerminalName => "Iridium OpenPort";

        public override void Initialise()
        {
            try
            {
                SatelliteConnectionStatus = TerminalConnectionStatus.Initialising;
                _statusTimer = new System.Timers.Timer();

                // With AutoReset off, the timer fires once per Start; StatusTimerElapsed restarts
                // it after each request, so a slow page load never overlaps the next poll.
                _statusTimer.AutoReset = false;
                // At 20000 ms, the first request is made 20 seconds after Initialise, and later
                // ones every 20 seconds plus the time the previous request took.
                _statusTimer.Interval = 20000;
                _statusTimer.Elapsed += StatusTimerElapsed;
                _statusTimer.Start();

                // Initialised is set as soon as the timer starts; no request has been made at this
                // point.
                SatelliteConnectionStatus = TerminalConnectionStatus.Initialised;
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
        }

        public override void Close()
        {
            try
            {
                // Disposing stops the timer, and clearing the field makes the restart in
                // StatusTimerElapsed skip.
                if (_statusTimer != null)
                {
                    _statusTimer.Dispose();
                    _statusTimer = null;
                }
            }
            catch (Exception ex)
            {
                OnException(ex);
            }
            finally
            {
                // The inherited Close runs even if disposing the timer throws.
                base.Close();
            }
        }

        /// <summary>
        /// Override that indicates whether this controller supports the positioning events
        /// </summary>
        public override bool SupportsPositioning => true;

        /// <summary>
        /// Override that indicates whether this controller supports the signal strength events
        /// </summary>
        public override bool SupportsSignalStrength => true;

        #endregion
    }
}
