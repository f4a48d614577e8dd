/*
 * Drives the satellite terminal controllers through their lifecycle and checks their status
 * events, error events, open-port status parsing, coordinate display and the connection timeout
 * monitor. Each controller comes from TerminalControllerFactory over a fresh copy of the shipped
 * MailServer.xml, with its fleet-broadband port pointed at a local terminal that listens on an
 * OS-chosen port and is stopped in finally. A Recorder subscribes before Initialise so the first
 * status is seen, and its Done event lets a test block until Connected or the first exception. The
 * open-port polling test reaches a private timer and handler by reflection, and the monitor test
 * times real sleeps against the monitor's countdown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using SolnoRix.Client.Satellite;
using SolnoRix.Client.Satellite.Configuration;
using SolnoRix.Client.Satellite.Monitor;
using SolnoRix.Client.Satellite.Terminal.Iridium;
using SolnoRix.Configuration;
using Xunit;

namespace SolnoRix.Tests
{
    public class SatelliteTests
    {
        /// <summary>
        /// Each call copies the shipped file into a new temp folder, so a test can change and save
        /// settings without touching the shipped file or another test's copy.
        /// </summary>
        internal static TerminalConfiguration ShippedConfiguration()
        {
            return new TerminalConfiguration(new ConfigurationReaderWriter(TestUtil.CopyShippedFile("MailServer.xml")));
        }

        /// <summary>
        /// Collects a controller's status changes and exceptions in arrival order; Done is set by
        /// Connected or by any exception, whichever comes first, so a wait never has to run out its
        /// timeout on failure.
        /// </summary>
        private class Recorder
        {
            public readonly List<TerminalConnectionStatus> States = new List<TerminalConnectionStatus>();
            public readonly List<Exception> Errors = new List<Exception>();
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();

            public Recorder(ITerminalController controller)
            {
                controller.ConnectionStatus += (s, e) =>
                {
                    lock (States) States.Add(e.ConnectionStatus);
                    // Only Connected releases the wait; the statuses that follow it are still
                    // recorded for the final sequence check.
                    if (e.ConnectionStatus == TerminalConnectionStatus.Connected) Done.Set();
                };
                // An exception also releases the waiter, so a failed connect ends the wait early
                // and the test then checks Errors instead of timing out.
                controller.Exception += (s, e) => { Errors.Add(e.Exception); Done.Set(); };
            }
        }

        /// <summary>
        /// All five terminal types must report the same seven-status sequence with no exception.
        /// </summary>
        [Theory]
        [InlineData(TerminalType.DirectConnection)]
        [InlineData(TerminalType.AutomaticConnection)]
        [InlineData(TerminalType.IridiumOpenPort)]
        [InlineData(TerminalType.InmarsatFleetBroadBand)]
        [InlineData(TerminalType.RasConnection)]
        public void EachControllerGoesFromInitialiseToClosed(TerminalType type)
        {
            var config = ShippedConfiguration();
            config.SatelliteTerminalType = type;
            // Port 0 lets the OS choose a free port, and the port actually bound is read back from
            // LocalEndpoint on the next line.
            var fbb = FleetBroadbandTerminal.Program.Start(0);
            config.FleetBroadBandIpPort = ((System.Net.IPEndPoint)fbb.LocalEndpoint).Port;
            try
            {
                var controller = new TerminalControllerFactory().GetTerminalController(config);
                // The recorder must be attached before Initialise, otherwise Initialising would be
                // missing from the expected sequence.
                var recorder = new Recorder(controller);
                controller.Initialise();
                controller.Connect();
                // True means Connected or an exception arrived within 30 seconds; Errors is
                // checked below to tell which.
                Assert.True(recorder.Done.Wait(30000));
                controller.Disconnect();
                controller.Close();

                Assert.Empty(recorder.Errors);
                // string.Join on enum values writes their names, so this compares the whole
                // ordered sequence; an extra, missing or reordered status fails the test.
                Assert.Equal("Initialising Initialised Connecting Connected Disconnecting Disconnected Closed", string.Join(" ", recorder.States));
            }
            finally
            {
                // Stopped in finally so the listening port is released even when an assert throws.
                fbb.Stop();
            }
        }

        [Fact]
        public void FleetBroadbandErrorReplyIsAnException()
        {
            var config = ShippedConfiguration();
            config.SatelliteTerminalType = TerminalType.InmarsatFleetBroadBand;
            // With this QoS minimum the local terminal answers with an error reply, which the
            // controller must raise as an exception.
            config.FleetBroadBandQosMinimum = "fast";
            var fbb = FleetBroadbandTerminal.Program.Start(0);
            config.FleetBroadBandIpPort = ((System.Net.IPEndPoint)fbb.LocalEndpoint).Port;
            try
            {
                var controller = new TerminalControllerFactory().GetTerminalController(config);
                var recorder = new Recorder(controller);
                controller.Initialise();
                controller.Connect();
                Assert.True(recorder.Done.Wait(10000));
                // Assert.Single both requires exactly one exception and returns it for the message
                // check.
                Assert.Contains("ERROR", Assert.Single(recorder.Errors).Message);
                // The error reply must stop the connect before any Connected status.
                Assert.DoesNotContain(TerminalConnectionStatus.Connected, recorder.States);
            }
            finally
            {
                fbb.Stop();
            }
        }

        [Fact]
        public void UnansweredPingIsAnException()
        {
            var config = ShippedConfiguration();
            config.SatelliteTerminalType = TerminalType.AutomaticConnection;
            // The .invalid top-level domain is reserved and never resolves, so every ping fails.
            config.AutomaticConnectionPingIpAddress1 = "no-such-host.invalid";
            config.AutomaticConnectionPingIpAddress2 = "";
            // Two retries keep the whole failure inside the 30-second wait.
            config.AutomaticConnectionPingRetries = 2;
            var controller = new TerminalControllerFactory().GetTerminalController(config);
            var recorder = new Recorder(controller);
            controller.Initialise();
            controller.Connect();
            Assert.True(recorder.Done.Wait(30000));
            Assert.Contains("No ping reply", Assert.Single(recorder.Errors).Message);
            // After the ping failure the controller is expected to remain at Connecting, not to
            // report Connected or fall back to another state.
            Assert.Equal(TerminalConnectionStatus.Connecting, controller.SatelliteConnectionStatus);
        }

        [Fact]
        public void OpenPortStatusPageGivesConnectionSignalAndPosition()
        {
            var port = TestUtil.FreePort();
            // The page reports latitude and longitude as degrees:minutes, so -05:30.000 is 5 +
            // 30/60 = 5.5 degrees south and 112:15.000 is 112 + 15/60 = 112.25 degrees.
            var page = OpenPortTerminal.Program.Start(port, "0", "13", "-05:30.000", "112:15.000");
            try
            {
                var openPort = new OpenPort(new Uri($"http://127.0.0.1:{port}/text_status.ssi"), "127.0.0.1", "127.0.0.1", 1);
                var signals = new List<int>();
                SolnoRix.Client.Satellite.Events.PositioningEventArgs position = null;
                openPort.SignalStrength += (s, e) => signals.Add(e.SignalStrength);
                openPort.Positioning += (s, e) => position = e;
                // The assertions assume both events are raised during this single synchronous
                // refresh.
                openPort.RefreshTerminalStatus();

                Assert.Equal(TerminalConnectionStatus.Disconnected, openPort.SatelliteConnectionStatus);
                // Exactly one signal event is expected from one refresh.
                Assert.Equal(new[] { 80 }, signals);
                Assert.Equal(-5.5, position.Latitude, 6);
                Assert.Equal(112.25, position.Longitude, 6);
                // The display form is whole degrees, two-digit minutes and seconds, and a
                // hemisphere letter taken from the sign.
                Assert.Equal("5°30'00\"S 112°15'00\"E", position.Position);
            }
            finally
            {
                page.Close();
            }
        }

        [Fact]
        public void OpenPortKeepsPollingAfterAFailedStatusRequest()
        {
            // Nothing listens on the free port, so every status request fails.
            var openPort = new OpenPort(new Uri($"http://127.0.0.1:{TestUtil.FreePort()}/text_status.ssi"), "127.0.0.1", "127.0.0.1", 1);
            openPort.Initialise();
            // The private field is read by name, so renaming _statusTimer or changing its type
            // breaks this test.
            var timer = (System.Timers.Timer)typeof(OpenPort).GetField("_statusTimer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(openPort);
            try
            {
                // As the timer does when it elapses (AutoReset off), with no status page to answer.
                timer.Stop();
                // The elapsed handler is invoked directly with null event args; after its failed
                // request it must start the timer again.
                typeof(OpenPort).GetMethod("StatusTimerElapsed", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(openPort, new object[] { timer, null });
                // Enabled is true only if the handler restarted polling after the timer had been
                // stopped.
                Assert.True(timer.Enabled);
            }
            finally
            {
                openPort.Close();
            }
        }

        [Fact]
        public void CoordinatesDisplayAsDegreesMinutesSeconds()
        {
            // 0.59870306 degrees is 35.922 minutes, and 0.922 minutes is 55.3 seconds, shown as
            // 55; a negative longitude gives W.
            Assert.Equal("118°35'55\"W", new Coordinate(CoordinateType.Longitude, -118.59870306).DisplayValue);
            // 39.93 minutes is 39 minutes and 55.8 seconds, shown as 56, so seconds are rounded
            // rather than cut off.
            Assert.Equal("55°39'56\"N", new Coordinate(CoordinateType.Latitude, 55, 39.93).DisplayValue);
            // The value rounds to all zeros yet keeps S, so the hemisphere follows the sign, not
            // the rounded figure.
            Assert.Equal("0°00'00\"S", new Coordinate(CoordinateType.Latitude, -0.0000001).DisplayValue);
            // Minutes of 15.5 give 15 minutes 30 seconds, and the negative degrees give W.
            Assert.Equal("1°15'30\"W", new Coordinate(CoordinateType.Longitude, -1, 15.5).DisplayValue);
        }

        [Fact]
        public void ConnectionMonitorFiresOnlyWithoutUsefulWork()
        {
            var fired = new ManualResetEventSlim();
            var monitor = new ConnectionMonitor(1);
            monitor.TimeOut += (s, e) => fired.Set();
            // Six 300 ms sleeps span 1.8 seconds; no timeout may fire because each UsefulWorkDone
            // call restarts the countdown.
            for (var i = 0; i < 6; i++)
            {
                Thread.Sleep(300);
                monitor.UsefulWorkDone();
            }
            Assert.False(fired.IsSet);
            // With no further work reported, the timeout must fire within three seconds.
            Assert.True(fired.Wait(3000));
            monitor.Close();

            // A monitor closed straight away must stay silent through a 1.5-second wait, so Close
            // stops its countdown.
            var closed = new ConnectionMonitor(1);
            var closedFired = false;
            closed.TimeOut += (s, e) => closedFired = true;
            closed.Close();
            Thread.Sleep(1500);
            Assert.False(closedFired);
        }
    }
}
