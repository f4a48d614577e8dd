/*
 * Signature for handlers of file transfer progress events.
 */
namespace SolnoRix.Client.MailServer.Events
{
    public delegate void FileTransferStatusEventHandler(object sender, FileTransferStatusEventArgs e);
}
