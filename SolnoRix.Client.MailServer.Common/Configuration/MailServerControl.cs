/*
 * Reads the control service address from appSettings, which returns null when the key is absent.
 */
using System;
using System.Configuration;

namespace SolnoRix.Client.MailServer.Configuration
{
    public static class MailServerControl
    {
        public static String ServiceAddress
        {
            get { return System.Configuration.ConfigurationManager.AppSettings["Client.MailServer.Control.Service.Address"]; }
        }

    }
}
