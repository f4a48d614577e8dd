/*
 * Holds one mail user's account data, keeping the password only in ciphered form so that XML
 * serialization writes EncryptedPassword while Password is ignored.
 */
using System;
using System.Configuration;
using System.Xml.Serialization;

namespace SolnoRix.Client.MailServer.Data
{
    public class UserAccount
    {
        [NonSerialized]
        [XmlIgnore]
        // The key for the stored passwords comes from the hosting program's settings, not the code.
        private static readonly string PassPhrase = ConfigurationManager.AppSettings["User.Account.Pass.Phrase"];

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to rebuild an account from
        /// XML.
        /// </summary>
        public UserAccount()
        {

        }

        public UserAccount(string userName, string password, string emailAddress, bool isClientAdmin, decimal balance)
        {
            Username = userName;
            // Goes through the Password setter, so the plain value is ciphered with the pass
            // phrase at once and kept nowhere as plain text.
            Password = password;
            EmailAddress = emailAddress;
            IsClientAdmin = isClientAdmin;
            Balance = balance;
        }

        [XmlIgnore()]
        public string Password
        {
            get
            {
                // Deciphers on every read, so it only returns the password if the same pass phrase
                // is configured as when it was set.
                return StringCipher.Decrypt(EncryptedPassword, PassPhrase);
            }

            set
            {
                EncryptedPassword = StringCipher.Encrypt(value, PassPhrase);
            }
        }

        public string Username { get; set; }
        public string EncryptedPassword { get; set; }
        public string EmailAddress { get; set; }
        public bool IsClientAdmin { get; set; }
        public decimal Balance { get; set; }
    }
}
