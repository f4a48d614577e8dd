/*
 * Defines one numbered entry in a user's drop list: its mail, a deletion flag, and an Update call
 * that applies the flag.
 */
namespace SolnoRix.Client.MailServer.EmailStorage
{
    public interface IMailDropItem
    {
        void Update();
        bool Deleted { get; set; }
        IMailItem Mail { get; }
        int MessageNumber { get; set; }
        string Uidl { get; }
    }
}
