/*
 * Loads and saves the automatic file transfer settings from a .NET configuration file at a path
 * given by the caller. The working copy lives in the mail server data folder, and
 * CreateWorkingSettingsFile seeds it by copying a template found beside the running assembly.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using SolnoRix.Client.AutoFileTransfer.Configuration;

namespace SolnoRix.Client.MailServer.Configuration
{
    public class AutoFileTransferSettings
    {
        public AftSection AftConfiguration { get; private set; }
        public static readonly string WorkingSettingsFileName = "AutoFileTransfer.config";
        public static readonly string InitialSettingsFileName = "AutoFileTransfer.xml";

        private readonly System.Configuration.Configuration _config;

        public static FileInfo WorkingSettingsFile
        {
            get
            {
                // Each access builds a new MailServerDataFolder, whose constructor calls
                // CreateDirectory for the transfer and mail store folders.
                var dataFolder = new MailServerDataFolder();
                return new FileInfo(Path.Combine(dataFolder.DataFolder.FullName, WorkingSettingsFileName));
            }
        }

        private static FileInfo InitialSettingsFile
        {
            get
            {
                var assemblyFile = new FileInfo(Assembly.GetExecutingAssembly().Location);
                // If DirectoryName is null, the combined path is just the bare file name.
                return new FileInfo(Path.Combine(assemblyFile.DirectoryName ?? string.Empty, InitialSettingsFileName));
            }
        }

        public static void CreateWorkingSettingsFile()
        {
            // Overwrite is false, so the copy throws if a working file already exists.
            InitialSettingsFile.CopyTo(WorkingSettingsFile.FullName, false);
        }

        public AutoFileTransferSettings(string workingSettingsFile)
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = workingSettingsFile };
            _config = ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None);

            // The section is cast directly, so a section of a different type throws.
            AftConfiguration = (AftSection)_config.GetSection("AutomaticFileTransfer");
        }

        public void Save()
        {
            _config.Save(ConfigurationSaveMode.Minimal);
        }
    }
}
