/*
 * Exposes the satellite terminal settings as typed properties that read and write straight through
 * a ConfigurationReaderWriter, with one fixed key per property. The constructor stores the
 * reader-writer first and then reads the terminal type through it to build a default description,
 * so the store must already be readable when the object is built. Getters call the reader on every
 * access and setters call the writer, and no values are held in this class. Enum values are
 * written as ints and read back as the enum type. The status page address is the one value derived
 * from another setting rather than stored.
 */
using System;
using System.Net;
using SolnoRix.Configuration;

namespace SolnoRix.Client.Satellite.Configuration
{
    public class TerminalConfiguration : ITerminalConfiguration
    {
        #region Constants

        /// <summary>
        /// Keys are used verbatim to look up each setting in the store. Changing one makes its
        /// property read a different entry, so values saved under the old key are no longer seen;
        /// each key, including its casing, must stay exactly as written.
        /// </summary>
        private const string KeyNameSatelliteTerminalType = "Satellite.Terminal.Type";
        private const string KeyNameFbbIp = "Satellite.Terminal.FBB.IP";
        private const string KeyNameFbbPort = "Satellite.Terminal.FBB.Port";
        private const string KeyNameFbbUsername = "Satellite.Terminal.FBB.Username";
        private const string KeyNameFbbPassword = "Satellite.Terminal.FBB.Password";
        private const string KeyNameFbbApn = "Satellite.Terminal.FBB.Access.Point.Name";
        private const string KeyNameFbbQosRequested = "Satellite.Terminal.FBB.QOS.Requested";
        private const string KeyNameFbbQosMinimum = "Satellite.Terminal.FBB.QOS.Minimum";
        private const string KeyNameFbbActivationCommand = "Satellite.Terminal.FBB.Activation.Command";
        private const string KeyNameOpenportIp = "Satellite.Terminal.OpenPort.IP";
        private const string KeyNameOpenportPingIp1 = "Satellite.Terminal.OpenPort.Ping.IP.1";
        private const string KeyNameOpenportPingIp2 = "Satellite.Terminal.OpenPort.Ping.IP.2";
        private const string KeyNameOpenportPingRetries = "Satellite.Terminal.OpenPort.Ping.Retries";
        private const string KeyNameAutomaticPingIp1 = "Satellite.Terminal.Automatic.Ping.IP.1";
        private const string KeyNameAutomaticPingIp2 = "Satellite.Terminal.Automatic.Ping.IP.2";
        private const string KeyNameAutomaticPingRetries = "Satellite.Terminal.Automatic.Ping.Retries";
        private const string KeyNameRasPbkEntryName = "Satellite.Terminal.Ras.PhoneBook.Entry.Name";
        private const string KeyNameRasPbkOverwrite = "Satellite.Terminal.Ras.Phonebook.Entry.Overwrite";
        private const string KeyNameRasDeviceType = "Satellite.Terminal.Ras.Device.Type";
        private const string KeyNameRasDeviceName = "Satellite.Terminal.Ras.Device.Name";
        private const string KeyNameRasDialString = "Satellite.Terminal.Ras.DialString";
        private const string KeyNameRasUsername = "Satellite.Terminal.Ras.Username";
        private const string KeyNameRasPassword = "Satellite.Terminal.Ras.Password";
        private const string KeyNameRasDomain = "Satellite.Terminal.Ras.Domain";
        private const string KeyNameRasLogStats = "Satellite.Terminal.Ras.Log.Statistics";

        #endregion

        /// <summary>
        /// Sole backing store for every property, checked for null before any use because the
        /// constructor already reads from it.
        /// </summary>
        private readonly ConfigurationReaderWriter _configurationReadWriter;
        /// <summary>
        /// Fixed at construction and not refreshed if SatelliteTerminalType changes later.
        /// </summary>
        private readonly string _description;

        /// <summary>
        /// Passes an empty description so the other constructor derives one from the stored
        /// terminal type.
        /// </summary>
        public TerminalConfiguration(ConfigurationReaderWriter configurationReadWriter)
            : this(configurationReadWriter, string.Empty)
        {
        }

        public TerminalConfiguration(ConfigurationReaderWriter configurationReadWriter, string description)
        {
            // Checked first because the description step below reads through this object.
            if (configurationReadWriter == null)
            {
                throw new ArgumentNullException("configurationReadWriter");
            }

            // Assigned before the description is built, since SatelliteTerminalType reads through
            // this field and would otherwise hit a null reference.
            _configurationReadWriter = configurationReadWriter;

            if (string.IsNullOrEmpty(description))
            {
                // Null and empty both land here. Formatting an enum gives its member name, so a
                // stored type of IridiumOpenPort yields "IridiumOpenPort Configuration". A value
                // with no matching member, such as 1, shows as its number instead.
                _description = string.Format("{0} Configuration", SatelliteTerminalType);
            }
            else
            {
                _description = description;
            }
        }

        #region Fleet Broad Band

        public TerminalType SatelliteTerminalType
        {
            // Each read goes back to the store; this class caches nothing between calls.
            get { return _configurationReadWriter.ReadSettingValue<TerminalType>(KeyNameSatelliteTerminalType); }
            // Stored as the enum's int value, so InmarsatFleetBroadBand is written as 2 and read
            // back through the generic reader as the enum.
            set { _configurationReadWriter.WriteSettingValue(KeyNameSatelliteTerminalType, (int) value); }
        }

        public IPAddress FleetBroadBandIpAddress
        {
            // Uses the dedicated IP reader rather than the generic one, while the setter hands the
            // IPAddress to the general writer.
            get { return _configurationReadWriter.ReadIpAddressSettingValue(KeyNameFbbIp); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameFbbIp, value); }
        }

        public int FleetBroadBandIpPort
        {
            get { return _configurationReadWriter.ReadSettingValue<int>(KeyNameFbbPort); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameFbbPort, value); }
        }

        public string FleetBroadBandUsername
        {
            get { return _configurationReadWriter.ReadSettingValue<string>(KeyNameFbbUsername); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameFbbUsername, value); }
        }

        public string FleetBroadBandPassword
        {
            get { return _configurationReadWriter.ReadSettingValue<string>(KeyNameFbbPassword); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameFbbPassword, value); }
        }

        public string FleetBroadBandAccessPointName
        {
            get { return _configurationReadWriter.ReadSettingValue<string>(KeyNameFbbApn); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameFbbApn, value); }
        }

        public string FleetBroadBandQosRequested
        {
            get { return _configurationReadWriter.ReadSettingValue<string>(KeyNameFbbQosRequested); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameFbbQosRequested, value); }
        }

        public string FleetBroadBandQosMinimum
        {
            get { return _configurationReadWriter.ReadSettingValue<string>(KeyNameFbbQosMinimum); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameFbbQosMinimum, value); }
        }

        public PdpContextActivationCommandType FleetBroadBandActivationCommandType
        {
            get { return _configurationReadWriter.ReadSettingValue<PdpContextActivationCommandType>(KeyNameFbbActivationCommand); }
            // Written as an int: AtCgAct is 0 and AtIaPppConnect is 1, following their declared
            // order because the enum assigns no explicit values.
            set { _configurationReadWriter.WriteSettingValue(KeyNameFbbActivationCommand, (int) value); }
        }

        #endregion

        #region Automatic Connection

        /// <summary>
        /// Stored and returned as raw strings, so whatever text was saved comes back unchanged,
        /// with no IP parsing in this class.
        /// </summary>
        public string AutomaticConnectionPingIpAddress1
        {
            get { return _configurationReadWriter.ReadSettingValue<string>(KeyNameAutomaticPingIp1); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameAutomaticPingIp1, value); }
        }

        public string AutomaticConnectionPingIpAddress2
        {
            get { return _configurationReadWriter.ReadSettingValue<string>(KeyNameAutomaticPingIp2); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameAutomaticPingIp2, value); }
        }

        /// <summary>
        /// Read as an int through the generic reader. No range is enforced here, so a zero or
        /// negative count passes through as stored.
        /// </summary>
        public int AutomaticConnectionPingRetries
        {
            get { return _configurationReadWriter.ReadSettingValue<int>(KeyNameAutomaticPingRetries); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameAutomaticPingRetries, value); }
        }

        #endregion

        #region Iridium Open Port

        public string IridiumOpenportStatusPage
        {
            get { return string.Format("http://{0}/text_status.ssi", IridiumOpenportIpAddress); }
        }

        public IPAddress IridiumOpenportIpAddress
        {
            // Uses the same IP-specific read path as the FleetBroadBand address, and is the value
            // the status page URL is built from.
            get { return _configurationReadWriter.ReadIpAddressSettingValue(KeyNameOpenportIp); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameOpenportIp, value); }
        }

        public string IridiumOpenportPingIpAddress1
        {
            get { return _configurationReadWriter.ReadSettingValue<string>(KeyNameOpenportPingIp1); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameOpenportPingIp1, value); }
        }

        public string IridiumOpenportPingIpAddress2
        {
            get { return _configurationReadWriter.ReadSettingValue<string>(KeyNameOpenportPingIp2); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameOpenportPingIp2, value); }
        }

        public int IridiumOpenportPingRetries
        {
            // An int retry count, read and written through the same unchecked path as
            // AutomaticConnectionPingRetries.
            get { return _configurationReadWriter.ReadSettingValue<int>(KeyNameOpenportPingRetries); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameOpenportPingRetries, value); }
        }

        #endregion

        #region RAS Connection

        public string RasPhoneBookEntryName
        {
            get { return _configurationReadWriter.ReadSettingValue<string>(KeyNameRasPbkEntryName); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameRasPbkEntryName, value); }
        }

        public bool RasPhonebookEntryOverwrite
        {
            // Read and written as a bool with no conversion, unlike the enum settings, which go
            // through int.
            get { return _configurationReadWriter.ReadSettingValue<bool>(KeyNameRasPbkOverwrite); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameRasPbkOverwrite, value); }
        }

        public string RasDeviceType
        {
            get { return _configurationReadWriter.ReadSettingValue<string>(KeyNameRasDeviceType); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameRasDeviceType, value); }
        }

        public string RasDeviceName
        {
            get { return _configurationReadWriter.ReadSettingValue<string>(KeyNameRasDeviceName); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameRasDeviceName, value); }
        }

        public string RasDialString
        {
            get { return _configurationReadWriter.ReadSettingValue<string>(KeyNameRasDialString); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameRasDialString, value); }
        }

        public string RasUsername
        {
            get { return _configurationReadWriter.ReadSettingValue<string>(KeyNameRasUsername); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameRasUsername, value); }
        }

        public string RasPassword
        {
            get { return _configurationReadWriter.ReadSettingValue<string>(KeyNameRasPassword); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameRasPassword, value); }
        }

        public string RasDomain
        {
            get { return _configurationReadWriter.ReadSettingValue<string>(KeyNameRasDomain); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameRasDomain, value); }
        }

        public bool RasLogStatistics
        {
            get { return _configurationReadWriter.ReadSettingValue<bool>(KeyNameRasLogStats); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameRasLogStats, value); }
        }

        #endregion
    }
}
