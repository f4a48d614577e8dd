/*
 * Typed access to the admin application's settings through ApplicationSettingsBase. One
 * synchronized instance is shared. It holds a user-scoped server address that can be changed and a
 * read-only, application-scoped title.
 */
using System.Configuration;
using System.Diagnostics;

namespace SolnoRix.Client.MailServer.Admin.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized returns a SettingsBase wrapper, so the result is cast back to Settings.
        /// </summary>
        private static readonly Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        /// <summary>
        /// The mail server last signed in to, tried first at the next start.
        /// </summary>
        [UserScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("localhost")]
        public string MailServerAddress
        {
            get { return (string)this["MailServerAddress"]; }
            // A new value lasts past this run only once Save is called on the settings.
            set { this["MailServerAddress"] = value; }
        }

        [ApplicationScopedSetting]
        [DebuggerNonUserCode]
        [DefaultSettingValue("SolnoRix Mail Server Admin")]
        public string ApplicationTitle
        {
            // Application-scoped settings cannot be written at run time, so there is no setter.
            get { return (string)this["ApplicationTitle"]; }
        }
    }
}
