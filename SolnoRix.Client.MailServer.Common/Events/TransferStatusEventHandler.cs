/*
 * Signature for handlers of transfer status message events.
 */
namespace SolnoRix.Client.MailServer.Events
{
    public delegate void TransferStatusEventHandler(object sender, TransferStatusEventArgs e);
}
