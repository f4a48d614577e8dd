/*
 * Exposes the postmaster address, read from the Postmaster.Email.Address app setting on each
 * access; it is null if the key is absent.
 */
using SolnoRix.Configuration;

namespace SolnoRix.Client.MailServer.Configuration {
    internal static class MailServerConfiguration {
        public static string PostmasterEmailAddress { get { return System.Configuration.ConfigurationManager.AppSettings["Postmaster.Email.Address"]; } }
    }
}
