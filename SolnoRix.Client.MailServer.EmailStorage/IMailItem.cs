/*
 * Read-only view of one stored email: its id, raw bytes and size.
 */
namespace SolnoRix.Client.MailServer.EmailStorage
{
    public interface IMailItem
    {
        string Id { get; }
        byte[] EmailData { get; }
        long Size { get; }
    }
}
