/*
 * Signature for handlers told that an inbound email listing is complete.
 */
namespace SolnoRix.Client.MailServer.Events
{
    public delegate void InboundEmailListingCompleteEventHandler(object sender, InboundEmailListingCompleteEventArgs e);
}
