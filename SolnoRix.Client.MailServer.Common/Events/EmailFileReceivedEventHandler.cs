/*
 * Signature for handlers that receive an email file event.
 */
using SolnoRix.Client.MailServer.Events;

namespace SolnoRix.Client.MailServer.Events
{
    public delegate void EmailFileReceivedEventHandler(object sender, EmailFileReceivedEventArgs e);
}
