/*
 * Produces the mail store for a given user address.
 */
namespace SolnoRix.Client.MailServer.EmailStorage
{
    public interface IMailStoreFactory
    {
        IMailStore GetUserMailStore(string userEmailAddress);
    }
}
