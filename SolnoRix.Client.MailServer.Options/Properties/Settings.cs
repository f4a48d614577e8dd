using System.Configuration;
using System.Diagnostics;

namespace SolnoRix.Client.MailServer.Options.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The options window's title; {0} is the application title.
        /// </summary>
        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("{0} - Options")]
        public string OptionsFormText
        {
            get { return (string)this["OptionsFormText"]; }
        }

        /// <summary>
        /// The automatic file transfer window's title; {0} is the application title.
        /// </summary>
        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("{0} - Automatic File Transfer")]
        public string AftSettingsFormText
        {
            get { return (string)this["AftSettingsFormText"]; }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("SolnoRix Ship Mail Server")]
        public string ApplicationTitle
        {
            get { return (string)this["ApplicationTitle"]; }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("servicedesk@service-desk.example")]
        public string SupportEmailAddress
        {
            get { return (string)this["SupportEmailAddress"]; }
        }
    }
}
