/*
 * Exposes the mail server's settings as typed properties over a ConfigurationReaderWriter supplied
 * by the caller. Each property reads or writes one fixed key through that same instance.
 * SatelliteConfiguration is built over the same instance, so one Save call goes to the store
 * behind both.
 */
using System;
using SolnoRix.Client.Satellite.Configuration;
using SolnoRix.Configuration;

namespace SolnoRix.Client.MailServer.Configuration
{
    public class MailServerSettings
    {
        public const string WorkingSettingsFileName = "MailServer.config";
        public const string InitialSettingsFileName = "MailServer.xml";

        private readonly ConfigurationReaderWriter _configurationReadWriter;

        private const string KeyNameInstallationIdentifier = "InstallationIdentifier";
        private const string KeyNameLocalPop3Port = "Pop3.Port";
        private const string KeyNameLocalSmtpPort = "Smtp.Port";
        private const string KeyNameEmailTransferTimesGmt = "Email.Transfer.Times.GMT";

        public MailServerSettings(ConfigurationReaderWriter configurationReadWriter)
        {
            // The reader-writer is required, since every property and Save goes through it.
            if (configurationReadWriter == null) throw new ArgumentNullException("configurationReadWriter");

            _configurationReadWriter = configurationReadWriter;
            SatelliteConfiguration = new TerminalConfiguration(_configurationReadWriter);
        }

        public void Save()
        {
            _configurationReadWriter.Save();
        }

        public InstallationId InstallationIdentifier
        {
            // The key is read as a Guid and wrapped in a new InstallationId on every get.
            get { return new InstallationId(_configurationReadWriter.ReadGuid(KeyNameInstallationIdentifier)); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameInstallationIdentifier, value); }
        }

        public int LocalPop3Port
        {
            get { return _configurationReadWriter.ReadSettingValue<int>(KeyNameLocalPop3Port); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameLocalPop3Port, value); }
        }

        public int LocalSmtpPort
        {
            get { return _configurationReadWriter.ReadSettingValue<int>(KeyNameLocalSmtpPort); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameLocalSmtpPort, value); }
        }

        public string TransferTimesGmt
        {
            // The times are returned as the stored string, with no parsing here.
            get { return _configurationReadWriter.ReadSettingValue<string>(KeyNameEmailTransferTimesGmt); }
            set { _configurationReadWriter.WriteSettingValue(KeyNameEmailTransferTimesGmt, value); }
        }

        public ITerminalConfiguration SatelliteConfiguration { get; }
    }
}
