/*
 * Captures, at construction, the machine name, the executing assembly's version, the OS version
 * string and the runtime version as read-only values.
 */
using System;
using System.Reflection;

namespace SolnoRix.Client.MailServer.Transfer
{
    public class ClientVersionDetail
    {
        public string MachineName { get; }
        public string ClientVersion { get; }
        public string OsVersion { get; }
        public string ClrVersion { get; }

        public ClientVersionDetail()
        {
            MachineName = Environment.MachineName;
            ClientVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            OsVersion = Environment.OSVersion.VersionString;
            ClrVersion = Environment.Version.ToString();
        }
    }
}
