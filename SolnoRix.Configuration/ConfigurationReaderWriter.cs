/*
 * Opens an appSettings configuration file at an explicit path and provides typed reads, string
 * writes and saving. The constructor checks that the path is non-empty, that the file exists and
 * that it is well-formed XML, then maps it through ConfigurationManager. Every read goes through
 * ReadConfigurationValueString, which throws when a key is absent or has no value. Writes change
 * only the in-memory configuration, so Save must be called to persist them.
 */
using System;
using System.Configuration;
using System.ComponentModel;
using System.Net;
using System.Xml;

using System.IO;

namespace SolnoRix.Configuration
{
    public class ConfigurationReaderWriter
    {
        private readonly System.Configuration.Configuration _configuration;

        public ConfigurationReaderWriter(string configurationFileName)
        {
            var fileMapping = new ExeConfigurationFileMap();

            if (string.IsNullOrEmpty(configurationFileName))
            {
                throw new ArgumentException("Client specific settings configuration file cannot be null or empty");
            }

            var fi = new FileInfo(configurationFileName);

            if (!fi.Exists)
            {
                throw new ArgumentException("Client specific settings configuration file does not exist");
            }

            if (!ValidateXml(fi))
            {
                throw new ArgumentException(string.Format("Invalid format configuration file: {0}", configurationFileName));
            }

            // ConfigurationUserLevel.None opens the all-users level, with no per-user files
            // layered over it.
            fileMapping.ExeConfigFilename = configurationFileName;
            _configuration = ConfigurationManager.OpenMappedExeConfiguration(fileMapping,
                                                                            ConfigurationUserLevel.None);
        }

        /// <summary>
        /// Reading every node to the end is what surfaces parse errors. Any exception, including an
        /// I/O failure when opening the file, yields false.
        /// </summary>
        private static bool ValidateXml(FileInfo configurationFile)
        {
            bool retVal = true;

            try
            {
                using (var fileStream = configurationFile.OpenRead())
                {
                    var reader = new XmlTextReader(fileStream);
                    // A null resolver stops the reader from fetching DTDs or external entities
                    // that the file references.
                    reader.XmlResolver = null;

                    // go through the file.  If there is a malformed XML file element this will raise an exception
                    while (reader.Read()) { }
                    reader.Close();
                    fileStream.Close();
                }
            }
            catch
            {
                retVal = false;
            }

            return retVal;
        }

        /// <summary>
        /// Minimal mode writes only properties whose values differ from inherited ones.
        /// </summary>
        public void Save()
        {
            if (_configuration == null)
            {
                throw new InvalidOperationException("Client specific configuration has not been loaded.  Cannot save an empty configuration");
            }
            // save the configuration file to disk
            _configuration.Save(ConfigurationSaveMode.Minimal);
        }

        public T ReadSettingValue<T>(string key)
        {
            // read the value of a given key in our settings bag
            var settingValue = ReadConfigurationValueString(key);

            var value = default(T);
            var converter = TypeDescriptor.GetConverter(typeof(T));

            // When T's converter cannot convert from string, the stored text is ignored and
            // default(T) is returned (for example 0 for int). A missing key still throws, because
            // the lookup runs first.
            if (converter.CanConvertFrom(typeof(string)))
            {
                value = (T)converter.ConvertFromString(settingValue);
            }

            return value;
        }

        /// <summary>
        /// Values are stored through ToString, so they round-trip through ReadSettingValue only
        /// where T's converter parses that text back. Only an existing setting element's Value is
        /// changed, and no element is added.
        /// </summary>
        public void WriteSettingValue<T>(string key, T value)
        {
            if (_configuration == null)
            {
                throw new InvalidOperationException("Client specific configuration has not been loaded.  Cannot write settings to an empty configuration.");
            }

            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("Setting key cannot be null or empty");
            }

            // lookup the configuration 'setting element' and change its value
            _configuration.AppSettings.Settings[key].Value = value.ToString();
        }

        public IPAddress ReadIpAddressSettingValue(string key)
        {
            // Read and then parse the IP address
            IPAddress ipAddress;

            // Text that TryParse rejects as an IPv4 or IPv6 address becomes an exception naming
            // the key.
            if (!IPAddress.TryParse(ReadConfigurationValueString(key), out ipAddress))
            {
                throw new Exception(string.Format("Setting: {0} in the configuration file is not a valid IP address.", key));
            }

            return ipAddress;
        }

        public Guid ReadGuid(string key)
        {
            // Read and then parse the Guid value
            var valueText = ReadConfigurationValueString(key);

            try
            {
                // Any parse failure is replaced by a plain Exception carrying the raw text.
                return new Guid(valueText);
            }
            catch
            {
                throw new Exception(string.Format("The 'Installation Identifier' is not in the correct format: {0}", valueText));
            }
        }

        private string ReadConfigurationValueString(string key)
        {
            // read a value for the given setting
            if (_configuration == null)
            {
                throw new InvalidOperationException("Client specific configuration has not been loaded.  Cannot read settings from an empty configuration.");
            }

            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("Setting key cannot be null or empty");
            }
            // The indexer yields null for an unknown key, which leads to the same missing-setting
            // exception as a null value.
            var settingElement = _configuration.AppSettings.Settings[key];
            var settingValue = settingElement == null ? null : settingElement.Value;

            if (settingValue == null)
            {
                throw new Exception(string.Format("Setting: {0} is missing from the configuration file.", key));
            }

            return settingValue;
        }
    }
}
